using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using LorlaDor.Properties;
using Ionic.Zip;
using System.Windows.Forms;
using JWebProtocols;

namespace LorlaDor
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : JWindow
	{
		public System.Windows.Forms.NotifyIcon notifyIcon;

		private const int oneMinute = 60000;
		private const int oneHour = 3600000;

		public System.Windows.Forms.Timer timerGeneral = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerGeneral_ms, Enabled = true };
		public System.Windows.Forms.Timer timerUpdateNewImages = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerUpdateNewImages_ms, Enabled = true };
		public System.Windows.Forms.Timer timerUpdateRssAndLogin = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerUpdateRssAndLogin_ms, Enabled = true };
		public System.Windows.Forms.Timer timerPluginAndInstallerUpdates = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerPluginAndInstallerUpdates_ms, Enabled = true };
		public System.Windows.Forms.Timer timerLoadMissingResources = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerLoadMissingResources_ms, Enabled = true };

		public MainWindow()
		{
			InitializeComponent();

			AppModel.mainWindow = this; //so the others can call mainWindow.getGameDir() ...etc

			AppModel.OnAppStart(); //load settings and static config

			this.timerGeneral.Tick += TimerGeneral_Tick;
			this.timerUpdateNewImages.Tick += TimerUpdateNewImages_Tick;
			this.timerUpdateRssAndLogin.Tick += TimerUpdateRssAndLogin_Tick;
			this.timerPluginAndInstallerUpdates.Tick += timerPluginAndInstallerUpdates_Tick;
			this.timerLoadMissingResources.Tick += TimerLoadMissingResources_Tick;
			

			// With -autostart the window starts hidden and out of the taskbar, but the timers are
			// already enabled, so refreshes and update checks still run in the background.
			if (JWPF.HasArgument("-autostart")) {
				this.WindowState = WindowState.Minimized;
				this.ShowInTaskbar = false;
				this.Hide();
			}

			//clear html browsers
			browserLogin.Text = "";

			// Path detection runs only while firstTime3 is set and the static config allows it.
			if (AppModel.Options.firstTime3 && AppModel.StaticConfig.autodetectPathsOnFirstRun) {
				AppController.DetectPaths();
			}

			RefreshRssFeed();

			RefreshLoginInfo();

			this.DataContext = new
			{
				State = AppModel.State,
				StaticConfig = AppModel.StaticConfig
			};

			this.options = new OptionsForm();

			browserNews.scrollControlReplacement = scrollBarNews;
			browserLogin.scrollControlReplacement = scrollBarLogin;

			// This first update check runs before the window is shown. Window_Loaded repeats it
			// only when the user is already logged in.
			CheckForInstallerAndPluginUpdates();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="forceDownloadAgain">periodically get a new images -> show date and time in image => ensure download in all cases</param>
		void UpdateImages(bool forceDownloadAgain)
		{
			// A Source with zero Width counts as not loaded yet, so the periodic missing-resource
			// tick retries it. forceDownloadAgain re-fetches even a loaded image.
			if ((this.pictureTop.Source == null || this.pictureTop.Source.Width == 0) || forceDownloadAgain) {
				pictureTop.Source = new BitmapImage(new Uri(AppModel.StaticConfig.topPictureImage));
			}
			if ((this.pictureBottom.Source == null || this.pictureBottom.Source.Width == 0) || forceDownloadAgain) {
				pictureBottom.Source = new BitmapImage(new Uri(AppModel.StaticConfig.bottomPictureImage));
			}
		}

		void TimerLoadMissingResources_Tick(object sender, EventArgs e)
		{
			UpdateImages(false);

			// Capture the online flag before RefreshLoginInfo overwrites it. Only an
			// offline-to-online transition triggers the extra update check.
			var lastOnline = AppModel.State.online;
			// Login is retried while the panel is empty or the app is offline. Whitespace-only
			// text counts as empty.
			if (browserLogin.Text.Trim() == "" || !AppModel.State.online) {
				RefreshLoginInfo();
				if (AppModel.State.online && !lastOnline) {
					CheckForInstallerAndPluginUpdates(); //code backup - check for installer updates and install them if available
				}
			}

			// News is retried only while its panel is empty. When filled, it is refreshed by the
			// RSS/login timer instead.
			if (browserNews.Text.Trim() == "") {
				RefreshRssFeed();
			}
		}

		void timerPluginAndInstallerUpdates_Tick(object sender, EventArgs e)
		{
			CheckForInstallerAndPluginUpdates(); //code backup - check for installer updates and install them if available
		}

		void TimerUpdateRssAndLogin_Tick(object sender, EventArgs e)
		{
			RefreshRssFeed();
			RefreshLoginInfo();
		}

		void TimerUpdateNewImages_Tick(object sender, EventArgs e)
		{
			UpdateImages(true);
		}

		void SetProgress(double val)
		{
			var lastValue = this.progressMain.Value;
			var diff = val - lastValue;

			// Between 1 and 99 the bar moves only 10% of the way toward the target each tick. For
			// example, from 40 toward 80 it shows 44, then 47.6. At or beyond the ends it jumps
			// straight to the value, so 0 and 100 are reached exactly.
			if (val < 99 && val > 1) {
				val = lastValue + diff * 0.1; //makes the progress bar not jump, but instead smoothly animate, play around with the 0.1 constant
			}

			progressMain.Value = val;
			// The gradient takes a 0..1 fraction, so 50% becomes 0.5.
			progressMain.Foreground = new SolidColorBrush(JColor.ColorGradient(val / 100));
		}

		/// <summary>
		/// periodically update view to reflect changes in state
		/// </summary>
		void TimerGeneral_Tick(object sender, EventArgs e)
		{
			// Nothing updates while the options dialog is open, or before it has been created.
			if (this.options == null || this.options.IsVisible) return; //dont modify while user is in options tab

			SetProgress(AppModel.State.processProgress);

			if (AppModel.State.newInstallerVersionAvailable && AppModel.State.status == StateModel.StatusOptions.Idle && StateModel.CanInstallInstaller) {
				// Clear the flag before starting the download so the next tick does not start a
				// second installer download.
				AppModel.State.newInstallerVersionAvailable = false;
				InstalatorController.RunDownloadInstallerProcess(AppModel.State.newestInstallerVersion);
			}

			//automatic installation of new plugin if not installing already
			if (AppModel.State.IsAvailableNewPluginVersion && AppModel.State.status == StateModel.StatusOptions.Idle && AppModel.Options.autoGuidesUpdate && StateModel.CanInstallPlugin) {
				WOWController.RunDownloadAndInstallPluginProcess(false);
			}
			// The button shows "Update" only when auto-update is off and nothing is running. When
			// auto-update is on, the block above installs the update itself.
			if (AppModel.State.IsAvailableNewPluginVersion && !AppModel.Options.autoGuidesUpdate && AppModel.State.status == StateModel.StatusOptions.Idle) {
				this.buttonUpdatePlay.Content = "Update";
				AppModel.State.playUpdateButtonMode = "update"; //to display Update
			}
			else {
				this.buttonUpdatePlay.Content = "Play";
				AppModel.State.playUpdateButtonMode = "play"; //to display Play
				// An idle state forces the bar to 100. Otherwise the smoothing would leave it
				// hanging just below the target.
				if (AppModel.State.status == StateModel.StatusOptions.Idle) { //so the 99% does not stay for too long
					SetProgress(100);
				}
			}

			//only non-destructive tasks can be run unless WoW client and other heavy tasks are done (because the main use of the installer is to automatically update addon files, if user wants to do something else, we went to disable it)
			var inactive = AppModel.State.status == StateModel.StatusOptions.Idle;
			// Any status other than Idle disables all four actions.
			this.buttonUpdatePlay.IsEnabled = inactive;
			this.buttonReinstall.IsEnabled = inactive;
			this.buttonSettings.IsEnabled = inactive;
			this.buttonRefresh.IsEnabled = inactive;

			if (AppModel.State.shouldShowNewVersionInfo) {
				this.notifyIcon.ShowBalloonTip(5000, AppModel.StaticConfig.NotifyIconTooltip, "New version availabe!", ToolTipIcon.Info);
				// Reset the flag so the balloon appears once per new-version notice.
				AppModel.State.shouldShowNewVersionInfo = false;
			}
		}

		/// <summary>
		/// Called when we want to force update to check for news (automatically once initiallly when window shows up, then is periodically called and the manual call is executed when clicked on the refresh button).
		/// </summary>
		private void RefreshRssFeed()
		{
			var rawResponse = JHttp.GetPage("https://news.example/feed/");

			if (rawResponse.Success) {
				// Any successful fetch marks the app online, and any failed fetch marks it
				// offline. The news and login refreshes both write this same flag.
				AppModel.State.Set("online", true);

				var htmlText = JRss.JRssParser.Rss2HTML(rawResponse.Value1);
				browserNews.Text = htmlText;

				UpdateTheme(); //also transforms the custom css and installs it if necessary
			}
			else {
				AppModel.State.Set("online", false);

			}
		}

		/// <summary>
		/// This gets called periodically but it also can be called anytime, should be super safe!
		/// </summary>
		public void RefreshLoginInfo()
		{
			var arguments = new NameValueCollection();
			arguments.Add("user", AppModel.Options.userLogin);
			arguments.Add("pass", AppModel.Options.userPassword);

			var rawResponse = JHttp.GetPagePOST(AppModel.StaticConfig.LOGIN_URL, arguments);

			if (rawResponse.Success) {
				AppModel.State.Set("online", true);

				// A reply containing "Error|" is treated as rejected credentials. The stored login
				// falls back to the "$$trial" account and the user is marked logged out.
				if (rawResponse.Value1.Contains("Error|")) {
					browserLogin.Text = AppModel.StaticConfig.defaultReply;
					UpdateTheme(); //also transforms the custom css and installs it if necessary
					AppModel.Options.Set("userLogin", "$$trial");
					AppModel.Options.Set("userPassword", "--");
					AppModel.State.Set("isLoggedIn", false);
				}
				else {
					//little hack (bad design) but works
					var modifiedResponse = rawResponse.Value1;
					// The reply is rewritten so the HTML panel renders it. Missing body tags are
					// added around the content.
					if (!modifiedResponse.Contains("<body>")) {
						modifiedResponse = modifiedResponse.Replace("</head>", "</head><body>");
						modifiedResponse = modifiedResponse.Replace("</html>", "</body></html>");
					}
					modifiedResponse = modifiedResponse.Replace("</font>", "</div>");
					// The size-3 font tag must be replaced before the generic font regex, which
					// would otherwise turn it into a plain div.
					modifiedResponse = Regex.Replace(modifiedResponse, "<font size=\"3\">", "<div class='h2'>"); //green h2 class
					modifiedResponse = Regex.Replace(modifiedResponse, "<font.*?>", "<div>");
					// Double breaks are parked as a placeholder, single breaks are dropped, then
					// the placeholder is restored. For example, "a<br><br>b<br>c" becomes
					// "a<br>bc". This only works if the placeholder text never occurs in the
					// reply.
					modifiedResponse = modifiedResponse.Replace("<br><br>", "NEWLINE");
					modifiedResponse = modifiedResponse.Replace("<br>", "");
					modifiedResponse = modifiedResponse.Replace("</div></b>", "</b></div>"); //just logical order preservation
					modifiedResponse = modifiedResponse.Replace("NEWLINE", "<br>");

					browserLogin.Text = modifiedResponse;
					UpdateTheme(); //also transforms the custom css and installs it if necessary
					AppModel.State.Set("isLoggedIn", true);
				}

				// Options are notified on any successful reply, whether or not the login was
				// accepted.
				AppModel.Options.Notify("state");
			}
			else {
				AppModel.State.Set("online", false);
			}
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			JWPF.StartDragWindow(this, e);
		}

		private void Image_MouseDown_1(object sender, MouseButtonEventArgs e)
		{
			Process.Start("https://news.example/installer/redirect.php");
		}

		public OptionsForm options; //lazy load when needed
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (this.options == null) {
				this.options = new OptionsForm();
			}

			this.options.ShowDialog();
		}

		private void buttonUpdatePlay_Click(object sender, RoutedEventArgs e)
		{
			if (AppModel.State.playUpdateButtonMode == "update") {
				// Update path: MatchVersions reloads both versions first, so the decision below
				// uses fresh values.
				AppModel.State.Set("status", StateModel.StatusOptions.CheckingForPluginUpdates);
				MatchVersions();
				if (!AppModel.Options.autoGuidesUpdate && AppModel.State.IsAvailableNewPluginVersion) {
					// The status goes back to Idle before the install process starts, so the
					// progress bar restarts from its idle state.
					AppModel.State.status = StateModel.StatusOptions.Idle; //Let's do some some progressbar resetting, for the automatic update is set off
					WOWController.RunDownloadAndInstallPluginProcess(true); //downloading all addon files and replacing current starting WTF folder
				}
				else {
					// Nothing newer to install (or the server can't be reached): the buttons need Idle again.
					AppModel.State.Set("status", StateModel.StatusOptions.Idle);
				}
			}
			else {
				// Launching runs on a separate thread. The hide or exit afterwards is handed back
				// through JThreading.StartSafeThread with this window.
				new Thread(() =>
				{
					// The third argument, 5000, is passed with the StartingTheGame status.
					AppModel.State.Set("status", StateModel.StatusOptions.StartingTheGame, 5000); //we dont know if game is realy started, assume it is because client is not checking for guides version while loading the game

					var success = WOWController.LaunchGame();

					AppModel.State.Set("status", StateModel.StatusOptions.Idle);

					JThreading.StartSafeThread(this, () =>
					{
						// If the launch fails, the window stays open and nothing is hidden or
						// closed.
						if (success) {
							//trayexit or quit
							if (AppModel.Options.minimizeOnClose) {
								InstalatorController.HideMainWindow();
							}
							else {
								InstalatorController.ExitApplication();
							}
						}
					});
				}).Start();
			}
		}

		/// <summary>
		/// Match some version on folder and ingame versions, if they differ, display the - Update to guides- button
		/// </summary>
		public void MatchVersions()
		{
			var newVersion = WOWController.getNewVersion(); //in file
			var currVersion = WOWController.currentVersion(); //from ingame addon RequiredGuideVersion();

			// This only sets the label to "Play" when versions match. TimerGeneral_Tick sets the
			// button label again on each tick.
			if (newVersion == currVersion) {
				this.buttonUpdatePlay.Content = "Play";
			}

			AppModel.State.Set("currentVersion", currVersion);
			AppModel.State.Set("newestVersion", newVersion);
		}

		/// <summary>
		/// When a user think something went wrong, he/she want to retry => backup periodical tasks that ensures installer+plugin updated to the latest version => should be countless replationship between the timer and this function
		/// </summary>
		public void CheckForInstallerAndPluginUpdates() //in tray on clicked
		{
			InstalatorController.CheckForInstallerUpdatesAndInstallThem(true);
		}

		/// <summary>
		/// Force installation (backup is automatically performed if there will be new update available)
		/// </summary>
		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Resetting the last plugin update time to MinValue makes any elapsed-time comparison
			// treat the last update as long ago.
			StateModel.lastPluginUpdateTimeUTC = DateTime.MinValue;
			CheckForInstallerAndPluginUpdates();
		}

		private void Window_StateChanged(object sender, EventArgs e)
		{
			if (this.WindowState == System.Windows.WindowState.Minimized && AppModel.Options.minimizeOnClose) {
				InstalatorController.HideMainWindow();
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (AppModel.Options.minimizeOnClose) {
				InstalatorController.HideMainWindow();
			}
			else {
				InstalatorController.ExitApplication();
			}

			// Closing is always cancelled here. Whether the app hides to tray or exits is decided
			// solely by the controller calls above.
			e.Cancel = true; //do not brutally kill the window - depends on options (->minimize to tray)
		}

		/// <summary>
		/// ChangeLog
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			var changeLog = new ChangeLog();
			changeLog.ShowDialog();
		}

		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			JWPF.ApplySkin(this, "DarkSkin"); //change whole color scheme of the application
			this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#77444444");
		}

		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			JWPF.ApplySkin(this, "LightSkin"); //change whole color scheme of the application
			this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#77bbbbbb");
		}

		private void Button_Click_4(object sender, RoutedEventArgs e)
		{
			WOWController.RunDownloadAndInstallPluginProcess(true);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!AppModel.State.isLoggedIn) {
				if (this.options == null) {
					this.options = new OptionsForm();
				}

				this.options.ShowDialog(); //demand the user to set login/password to be able to use installer
			}
			else //login and folders are set => can remote
			{
				AppModel.mainWindow.RefreshLoginInfo();
				AppModel.mainWindow.CheckForInstallerAndPluginUpdates();
			}

			UpdateTheme();
		}

		private void Button_Click_5(object sender, RoutedEventArgs e)
		{

		}

		private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			double htmlMinimum = this.browserNews.VerticalScrollBar.Minimum;
			double htmlMaximum = this.browserNews.VerticalScrollBar.Maximum;
			// Maps the 0..1 outer scrollbar onto the panel's own range. For example, with min 0
			// and max 400, a value of 0.25 gives 100.
			this.browserNews.VerticalScrollBar.Value = htmlMinimum + (htmlMaximum - htmlMinimum) * e.NewValue;
			this.browserNews.UpdateScrollOffsets();
		}

		private void scrollBarLogin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			double htmlMinimum = this.browserLogin.VerticalScrollBar.Minimum;
			double htmlMaximum = this.browserLogin.VerticalScrollBar.Maximum;
			// Same 0..1 mapping as the news scrollbar, applied to the login panel.
			this.browserLogin.VerticalScrollBar.Value = htmlMinimum + (htmlMaximum - htmlMinimum) * e.NewValue;
			this.browserLogin.UpdateScrollOffsets();
		}

		private void Button_Click_6(object sender, RoutedEventArgs e)
		{
			JWPF.ApplySkin(this, "DarkSkin"); //change whole color scheme of the application
			this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#cc000000");

			this.browserLogin.InvalidateVisual();
			this.browserNews.InvalidateVisual();
		}

		private void Button_Click_7(object sender, RoutedEventArgs e)
		{
			JWPF.ApplySkin(this, "LightSkin"); //change whole color scheme of the application
			this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#f0f0f0");
		}



		/// <summary>
		/// Called every time when we have internet conection and successfully updated feed news.
		/// </summary>
		public new void UpdateTheme()
		{
			// The base window theme is applied first, then the per-panel stylesheets are replaced
			// entirely. The shared default part comes before the theme-specific CSS.
			base.UpdateTheme();

			//overriden behaviour specific for each window
			if (AppModel.Options.darkTheme) {
				//universal for both
				browserLogin.BaseStylesheet = StaticConfigModel.defaultPartLogin + StaticConfigModel.browserLoginDarkCSS;
				browserNews.BaseStylesheet = StaticConfigModel.defaultPartNews + StaticConfigModel.browserNewsDarkCSS;
			}
			else {
				//universal for both
				browserLogin.BaseStylesheet = StaticConfigModel.defaultPartLogin + StaticConfigModel.browserLoginLightCSS;
				browserNews.BaseStylesheet = StaticConfigModel.defaultPartNews + StaticConfigModel.browserNewsLightCSS;
			}

			// The panels are redrawn so the new stylesheet shows without waiting for a content
			// change.
			browserLogin.InvalidateVisual();
			browserNews.InvalidateVisual();
		}

		/// <summary>
		/// CloseBox methods overrides
		/// </summary>
		private void CloseBox_OnCloseClicked(object sender, EventArgs e)
		{
			if (AppModel.Options.minimizeOnClose) {
				InstalatorController.HideMainWindow();
			}
			else {
				InstalatorController.ExitApplication();
			}
		}

		/// <summary>
		/// CloseBox methods overrides
		/// </summary>
		private void CloseBox_OnMinimizeClicked(object sender, EventArgs e)
		{
			// Minimize always hides the window, whatever minimizeOnClose says. The close button
			// follows that option.
			InstalatorController.HideMainWindow();
		}
	}
}
