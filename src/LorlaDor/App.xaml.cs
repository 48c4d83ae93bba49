/*
 * At startup, calls the installer controller's check that ends this process when another instance
 * already runs.
 */
using System.Windows;

namespace LorlaDor
{
	public partial class App : Application
	{
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			InstalatorController.ExitIfAlreadyRunning();
		}
	}
}
