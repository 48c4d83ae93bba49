/*
 * Shows a message in a plain WPF message box that has only an OK button.
 */
namespace LorlaDor
{
  public static class JMessageBox
  {
    public static void Show(string message)
    {
      System.Windows.MessageBox.Show(message);
    }
  }
}
