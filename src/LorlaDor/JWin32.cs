/*
 * Finds a process's main window handle and brings that window to the front through two user32
 * calls.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LorlaDor
{
  public static class JWin32
  {
    private const int SW_RESTORE = 9;

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    public static IntPtr GetMainWindow(int processId)
    {
      return Process.GetProcessById(processId).MainWindowHandle;
    }

    public static void BringWindowToFront(IntPtr hWnd)
    {
      // Restoring comes first, because a minimized window would otherwise stay minimized after the
      // foreground switch.
      ShowWindow(hWnd, SW_RESTORE);
      SetForegroundWindow(hWnd);
    }
  }
}
