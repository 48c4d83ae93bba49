using System.Windows.Media;

namespace LorlaDor
{
  public static class JColor
  {
    /// <summary>
    /// Red at 0, green at 1.
    /// </summary>
    public static Color ColorGradient(double value)
    {
      return Color.FromRgb((byte)(255 * (1 - value)), (byte)(255 * value), 0);
    }
  }
}
