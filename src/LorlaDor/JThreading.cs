using System;
using System.Windows;

namespace LorlaDor
{
  public static class JThreading
  {
    /// <summary>
    /// Runs the action on the window's UI thread.
    /// </summary>
    public static void StartSafeThread(Window window, Action action)
    {
      window.Dispatcher.BeginInvoke(action);
    }
  }
}
