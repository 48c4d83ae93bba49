/*
 * Fetches the changelog page once, while the window is built, and shows its text after the first
 * line, or the unable-to-connect message when the request fails.
 */
using System.Windows;
using JWebProtocols;

namespace LorlaDor
{
	public partial class ChangeLog : JWindow
	{
		public ChangeLog()
		{
			InitializeComponent();
			UpdateTheme();

			var response = JHttp.GetPage(AppModel.StaticConfig.GET_CHANGELOG);
			if (response.Success) {
				// The first line answers the version check (AppController.getVersion); the changelog follows it.
				var text = response.Value1.Trim();
				var lineEnd = text.IndexOf('\n');
				// A reply of a single line holds no changelog and shows empty text; the Trim keeps
				// a leading newline from being taken as the end of the first line.
				browserChangeLog.Text = lineEnd < 0 ? "" : text.Substring(lineEnd + 1);
			}
			else {
				browserChangeLog.Text = AppModel.StaticConfig.UnableConnectInfo;
			}
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
