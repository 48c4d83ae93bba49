namespace LorlaDor
{
  /// <summary>
  /// The app's shared state: the main window and the three models.
  /// </summary>
  public class AppModel
  {
    public static MainWindow mainWindow;
    public static OptionsModel Options;
    public static StateModel State;
    public static StaticConfigModel StaticConfig;

    /// <summary>
    /// Loads the settings and the static config, then starts the installer (tray icon, autostart).
    /// </summary>
    public static void OnAppStart()
    {
      Options = new OptionsModel();
      State = new StateModel();
      StaticConfig = new StaticConfigModel();
      InstalatorController.OnAppStart();
    }
  }
}
