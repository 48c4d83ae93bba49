using System.Windows;
using System.Windows.Media;

namespace LorlaDor
{
  /// <summary>
  /// The borderless window of the app and its dialogs, themed by the options.
  /// </summary>
  public class JWindow : Window
  {
    public JWindow()
    {
      WindowStyle = WindowStyle.None;
      AllowsTransparency = true;
    }

    /// <summary>
    /// Applies the skin and the background that the darkTheme and transparencyEffect options choose.
    /// </summary>
    public void UpdateTheme()
    {
      bool transparent = AppModel.Options.transparencyEffect;
      string background;
      if (AppModel.Options.darkTheme)
      {
        JWPF.ApplySkin(this, "DarkSkin");
        background = transparent ? "#77444444" : "#cc000000";
      }
      else
      {
        JWPF.ApplySkin(this, "LightSkin");
        background = transparent ? "#77bbbbbb" : "#f0f0f0";
      }
      this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(background);
    }
  }
}
