using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LorlaDor
{
	/// <summary>
	/// Shows and edits the options; each change goes through AppModel.Options.Set. Closing only hides it.
	/// </summary>
	public partial class OptionsForm : JWindow
	{
		private bool loading;

		public OptionsForm()
		{
			InitializeComponent();
		}

		private static object Option(string name)
		{
			return typeof(OptionsModel).GetProperty(name).GetValue(AppModel.Options);
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!this.IsVisible) return;

			// Reload each time it opens: RefreshLoginInfo may have replaced the login.
			loading = true;
			foreach (var textBox in new[] { textLogin, textInstallPath, textLauncherPath }) {
				textBox.Text = (string)Option((string)textBox.Tag);
			}
			textPassword.Password = AppModel.Options.userPassword;
			foreach (CheckBox checkBox in checkBoxes.Children) {
				checkBox.IsChecked = (bool)Option((string)checkBox.Tag);
			}
			loading = false;

			UpdateTheme();
		}

		private void Text_Changed(object sender, TextChangedEventArgs e)
		{
			var textBox = (TextBox)sender;
			if (!loading) AppModel.Options.Set((string)textBox.Tag, textBox.Text);
		}

		private void Password_Changed(object sender, RoutedEventArgs e)
		{
			if (!loading) AppModel.Options.Set("userPassword", textPassword.Password);
		}

		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			var checkBox = (CheckBox)sender;
			AppModel.Options.Set((string)checkBox.Tag, checkBox.IsChecked == true);
		}

		private void Repair_Click(object sender, RoutedEventArgs e)
		{
			WOWController.DeleteTelnovanGuidesDirectoryAndCache();
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// MainWindow shows this same form again, which a closed window can't do.
			e.Cancel = true;
			Hide();
			AppModel.mainWindow.RefreshLoginInfo(); //try the new credentials at once
		}
	}
}
