/*
 * Small WPF helpers: a command-line flag check, dragging a borderless window, swapping its skin
 * and loading an icon from the application's packed resources.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LorlaDor
{
  public static class JWPF
  {
    public static bool HasArgument(string argument)
    {
      // The arguments include the executable path as their first entry, and the match is exact and
      // case-sensitive.
      return Environment.GetCommandLineArgs().Contains(argument);
    }

    public static void StartDragWindow(Window window, MouseButtonEventArgs e)
    {
      // DragMove throws unless the left button is down, so both checks guard the call.
      if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed) window.DragMove();
    }

    /// <summary>
    /// Replaces the window's skin with the resource dictionary skinName.xaml.
    /// </summary>
    public static void ApplySkin(Window window, string skinName)
    {
      // Clearing first drops the previous skin, so that none of its keys outlive the swap.
      window.Resources.MergedDictionaries.Clear();
      window.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/" + skinName + ".xaml") });
    }

    public static System.Drawing.Icon GetIconFromResource(string path)
    {
      using (var stream = Application.GetResourceStream(new Uri("pack://application:,,,/" + path)).Stream)
      {
        return new System.Drawing.Icon(stream);
      }
    }
  }
}
