using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using JWebProtocols;

namespace LorlaDor
{
	/// <summary>
	/// Downloads the new installer beside the running one, starts it and exits.
	/// </summary>
	public partial class AutoUpdateInstaller : JWindow
	{
		private readonly string installerVersion;

		public AutoUpdateInstaller(string installerVersion)
		{
			InitializeComponent();
			UpdateTheme();

			this.installerVersion = installerVersion;
			textVersion.Content = "Downloading installer version " + installerVersion;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			var exePath = Process.GetCurrentProcess().MainModule.FileName;
			// The name carries the version, so that ExitIfAlreadyRunning in the new process does not take this one for itself.
			var newExePath = Path.Combine(Path.GetDirectoryName(exePath), "LorlaDor_" + installerVersion + ".exe");

			JHttp.DownloadFileAsync(AppModel.StaticConfig.DOWNLOAD_INSTALLER_URL, progress => progressDownload.Value = progress, (s, args) => {
				try {
					if (args.Error == null) {
						// The new process deletes this exe, named in its one argument (DeleteOldExeFileFromArgument).
						Process.Start(newExePath, "\"" + exePath + "\"");
						InstalatorController.ExitApplication();
						return;
					}
				}
				catch (Win32Exception) {
				}
				JMessageBox.Show(AppModel.StaticConfig.UnableConnectInfo);
				Close();
			}, newExePath, new NameValueCollection());
		}
	}
}
