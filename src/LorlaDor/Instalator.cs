/*
 * Runs the app's background jobs: installer and addon update checks, addon download and install,
 * game path detection, game launch, and the tray icon and window. The update and download entry
 * points return unless the shared AppModel.State.status is Idle, and they set a busy status at
 * once, so only one such job runs at a time. Long steps run on new threads and report through
 * status and processProgress. Paths come from saved options or the registry. A download ends in
 * OnDownloadingPluginCompleted, which unpacks the temp zip into the game's AddOns folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Threading;
using System.Linq;
using System.Collections.Specialized;
using Ionic.Zip;

using Microsoft.Win32;


using System.Windows.Input;
using System.Windows.Controls;

namespace LorlaDor
{
  public class InstalatorController
  {
    /**** Detect updates ****/

    public static string getNewInstallerVersion()
    {
      // The fallback "v0.0.0" is not cleaned, so an offline check gives "0.0.0" once the caller
      // strips "v", and the caller reads that as no update.
      return AppController.getVersion(AppModel.StaticConfig.INSTALLER_VER, "installer", "v0.0.0");
    }

    /// <summary>
    /// This only flags a newer installer in state; RunDownloadInstallerProcess does the install.
    /// Status is claimed before the thread starts, so a second call returns at the Idle guard.
    /// </summary>
    public static void CheckForInstallerUpdatesAndInstallThem(bool checkForGuideUpdatesAtTheEnd)
    {
      if (AppModel.State.status != StateModel.StatusOptions.Idle) return;
      AppModel.State.Set("status", StateModel.StatusOptions.CheckingForInstallerUpdates);

      Thread installerUpdateCheckThread = new Thread(new ThreadStart(() => {
        Thread.Sleep(1000);
        string newestInstallerVersion = getNewInstallerVersion().Replace("v", "");
        // The cleaned server version is compared as a string, so any difference counts, not only a
        // higher one. Nothing is flagged while CanInstallInstaller is false.
        if (newestInstallerVersion != "0.0.0" && newestInstallerVersion != AppModel.StaticConfig.INSTALLER_VERSION && StateModel.CanInstallInstaller)
        {
          AppModel.State.Set("newestInstallerVersion", newestInstallerVersion);
          AppModel.State.newInstallerVersionAvailable = true;
          // Plain assignment sets status without the change notification that Set raises.
          AppModel.State.status = StateModel.StatusOptions.Idle;
        }
        else
        {
          if (checkForGuideUpdatesAtTheEnd)
          {
            // Status must be Idle before CheckForGuideUpdates runs, because that method returns at
            // once on any other status.
            AppModel.State.status = StateModel.StatusOptions.Idle;
            WOWController.CheckForGuideUpdates();
          }
          else AppModel.State.Set("status", StateModel.StatusOptions.Idle);
        }
      }));
      installerUpdateCheckThread.Start();

    }

    public static void RunDownloadInstallerProcess(string installerVersion)
    {
      AppModel.State.Set("status", StateModel.StatusOptions.InstallingNewInstaller);
      AutoUpdateInstaller autoUpdateInstaller = new AutoUpdateInstaller(installerVersion);
      // ShowDialog blocks until the updater dialog closes, so status stays InstallingNewInstaller
      // for that whole time. Unlike the check methods, this has no Idle guard.
      autoUpdateInstaller.ShowDialog();

      AppModel.State.Set("status", StateModel.StatusOptions.Idle);
    }

    /// <summary>
    /// The icon is stored on the main window so OnApplicationExit can clear it. Any exception while
    /// building it is swallowed, and the app runs without a tray icon.
    /// </summary>
    private static void CreateNotificationIcon()
    {
      try
      {
        AppModel.mainWindow.notifyIcon = new System.Windows.Forms.NotifyIcon();
        var ni = AppModel.mainWindow.notifyIcon;

        ni.Icon = JWPF.GetIconFromResource("Resources/LorlaDor.ico");
        ni.Text = AppModel.StaticConfig.NotifyIconTooltip;
        ni.Visible = true;
        ni.MouseClick += NotifyIcon_MouseClick;

        System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
        System.Windows.Forms.MenuItem mi = new System.Windows.Forms.MenuItem();
        mi.Text = "Show LorlaDor";
        mi.Click += ShowMenuItem_Click;
        contextMenu.MenuItems.Add(mi);
        mi = new System.Windows.Forms.MenuItem();
        mi.Text = "Exit";
        mi.Click += ExitMenuItem_Click;
        contextMenu.MenuItems.Add(mi);
        ni.ContextMenu = contextMenu;
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Startup order: delete a file named by the sole argument, bring the Run registry value in
    /// line with autoStart, then create the tray icon.
    /// </summary>
    public static void OnAppStart()
    {
      DeleteOldExeFileFromArgument();
      UpdateAppAutostarting();
      CreateNotificationIcon();
    }

    private static void ExitMenuItem_Click(object sender, EventArgs e)
    {
      ExitApplication();
    }

    private static void ShowMenuItem_Click(object sender, EventArgs e)
    {
      RestoreMainWindow();
    }

    public static void RestoreMainWindow()
    {
      AppModel.mainWindow.ShowInTaskbar = true;
      AppModel.mainWindow.WindowState = WindowState.Normal;
      AppModel.mainWindow.Show();
    }

    public static void HideMainWindow()
    {
      AppModel.mainWindow.WindowState = WindowState.Minimized;
      // With minimizeOnClose on, the window also leaves the taskbar and can only come back through
      // the tray icon.
      if (AppModel.Options.minimizeOnClose)
      {
        AppModel.mainWindow.ShowInTaskbar = false;

      }
      else
      {
        AppModel.mainWindow.ShowInTaskbar = true;
      }
    }

    private static void NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        // A left click hides the window only when it is visible and in Normal state. A minimized
        // or hidden window is restored.
        if (AppModel.mainWindow.IsVisible && AppModel.mainWindow.WindowState == WindowState.Normal) HideMainWindow();
        else RestoreMainWindow();
      }

    }


    public static void OnApplicationExit()
    {
      AppModel.mainWindow.notifyIcon.Icon = null;
      // The Run value is written again at exit so it matches the final autoStart option.
      UpdateAppAutostarting();
    }

    public static void ExitApplication()
    {
      OnApplicationExit();
      Application.Current.Shutdown();
    }

    public static void DeleteOldExeFileFromArgument()
    {
      string[] Args = Environment.GetCommandLineArgs();
      // This runs only when exactly one argument names an existing file. A "-autostart" argument
      // names no file, so nothing is deleted then. The wait gives a process still holding the file
      // time to release it.
      if (Args.Length == 2 && File.Exists(Args[1]))
      {
        Thread.Sleep(2000);
        File.Delete(Args[1]);
      }
    }

    public static void ExitIfAlreadyRunning()
    {
      Process[] arrProcesses = Process.GetProcesses();
      Process p = Process.GetCurrentProcess();

      // Any other process whose name contains this one's name counts as a running instance. Its
      // main window, if any, is brought forward and this process kills itself at the first match.
      foreach (Process p1 in arrProcesses)
      {
        if (!p1.ProcessName.Contains(p.ProcessName)) continue;
        if (p.Id != p1.Id)
        {
          IntPtr hWnd = JWin32.GetMainWindow(p1.Id);
          if (hWnd != IntPtr.Zero)
          {
            JWin32.BringWindowToFront(hWnd);
          }

          Process.GetCurrentProcess().Kill();
        }
      }
    }

    public static void UpdateAppAutostarting()
    {
      if (AppModel.Options.autoStart)
      {
        string exeFileFullPath = Process.GetCurrentProcess().MainModule.FileName;
        // The exe path is quoted so a path with spaces stays one argument. The -autostart flag is
        // what CheckForGuideUpdates checks to skip launching the game.
        JRegistry.SaveValue(Microsoft.Win32.Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Run", "TelnovanInstaller", "\"" + exeFileFullPath + "\" -autostart");
      }
      else
      {
        JRegistry.DeleteValue(Microsoft.Win32.Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Run", "TelnovanInstaller");
      }
    }
  }

  public class AppController
  {

    /// <summary>
    /// Only the first line of the reply is read. A line with exactly three '|' fields gives the
    /// installer version from field two and the addon version from field three; any other line is
    /// cleaned whole. E.g. "x|v1.5|2.3b" with "plugin" gives "2.3". Success sets online true;
    /// failure sets it false and returns defaultValue uncleaned.
    /// </summary>
    public static string getVersion(string url, string type, string defaultValue)
    {
      JGeneral.Result<string> resp = JWebProtocols.JHttp.GetPage(url);
      if (resp.Success)
      {
        AppModel.State.Set("online", true);
        string result = resp.Value1.Trim();
        if (result.Contains("\n")) result = result.Split('\n')[0];
        string[] a = result.Split('|');
        if (a.Length == 3)
        {
          if (type == "installer") return StateModel.clearVersion(a[1].Trim());
          if (type == "plugin") return StateModel.clearVersion(a[2].Trim());
        }
        return StateModel.clearVersion(result);
      }
      else
      {
        AppModel.State.Set("online", false);
        return defaultValue;
      }

    }

    /// <summary>
    /// installPath changes only when detection finds one, but launcherPath is always set, to "" if
    /// no path is known. Each Options.Set also saves every option.
    /// </summary>
    public static void DetectPaths()
    {
      string p1 = WOWController.DetectInstallPath();
      if (!string.IsNullOrEmpty(p1)) AppModel.Options.Set("installPath", p1);

      string p = WOWController.DetectLauncherPath(p1);
      AppModel.Options.Set("launcherPath", p);
    }


  }

  public class WOWController
  {
    /// <summary>
    /// These are tried in order under HKLM: the game key and its uninstall entry, then the
    /// Wow6432Node copies of both.
    /// </summary>
    public static string x86_INSTALL_PATH = @"SOFTWARE\Blizzard Entertainment\World of Warcraft";
    public static string AMD64_INSTALL_PATH = @"SOFTWARE\Wow6432Node\Blizzard Entertainment\World of Warcraft";
    public static string alt_x86_INSTALL_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\World of Warcraft";
    public static string alt_AMD64_INSTALL_PATH = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\World of Warcraft";
    public static string GetInstallPathx86(string key, string keyValueName)
    {
      return JRegistry.GetValue(Microsoft.Win32.Registry.LocalMachine, key, keyValueName);
    }

    public static string GetInstallPathx64(string key, string keyValueName)
    {
      return JRegistry.GetValue(Microsoft.Win32.Registry.LocalMachine, key, keyValueName);
    }

    /// <summary>
    /// Each lookup runs only while the previous one returned null. An empty result is returned as
    /// null, so callers get a path or null.
    /// </summary>
    public static string DetectInstallPath()
    {
      string path = GetInstallPathx86(x86_INSTALL_PATH, "InstallPath");
      if (path == null) path = GetInstallPathx86(alt_x86_INSTALL_PATH, "InstallLocation");
      if (path == null) path = GetInstallPathx64(AMD64_INSTALL_PATH, "InstallPath");
      if (path == null) path = GetInstallPathx64(alt_AMD64_INSTALL_PATH, "InstallLocation");

      if (!string.IsNullOrEmpty(path)) return path;

      return null;
    }

    /// <summary>
    /// Removes a "\_retail_" segment and appends the launcher file name unless the path already
    /// contains it. E.g. "C:\G\_retail_\" becomes "C:\G\", which is trimmed to "C:\G" and gets the
    /// launcher name. An empty input gives "".
    /// </summary>
    public static string DetectLauncherPath(string wowInstallPath)
    {
      string path = "";
      if (string.IsNullOrEmpty(wowInstallPath)) return path;
      if (!string.IsNullOrEmpty(wowInstallPath)) wowInstallPath = wowInstallPath.Replace("\\_retail_", "");
      if (!wowInstallPath.Contains("\\World of Warcraft Launcher.exe"))
      {
        path = wowInstallPath.Trim('\\') + "\\World of Warcraft Launcher.exe";
      }
      else path = wowInstallPath;
      return path;
    }

    /// <summary>
    /// A saved launcher path wins; otherwise one is derived from the saved or detected install
    /// path. Null means neither exists.
    /// </summary>
    public static string GetOrDetectLauncherPath()
    {
      if (!string.IsNullOrEmpty(AppModel.Options.launcherPath)) return AppModel.Options.launcherPath;
      if (!string.IsNullOrEmpty(GetOrDetectInstallPath())) return DetectLauncherPath(GetOrDetectInstallPath());
      return null;
    }

    public static string GetOrDetectInstallPath()
    {
      string path = AppModel.Options.installPath;
      if (string.IsNullOrEmpty(path)) path = DetectInstallPath();
      return path;
    }

    public static void DeletePluginDirectory()
    {
      string path = GetOrDetectInstallPath();
      if (string.IsNullOrEmpty(path)) return;
      path = path.Trim('\\') + "\\Interface\\AddOns\\DugisGuideViewerZ";
      JIO.DeleteFolderWithContent(path);
    }

    /// <summary>
    /// Repair removes the addon folder, then files under WTF matching the addon's .lua and .lua.bak
    /// names. The same not-found message shows whether the install path or its WTF folder is
    /// missing.
    /// </summary>
    public static void DeleteTelnovanGuidesDirectoryAndCache()
    {
      DeletePluginDirectory();
      string path = GetOrDetectInstallPath();
      if (!string.IsNullOrEmpty(path))
      {
        path = path.Trim('\\') + "\\WTF";
        if (Directory.Exists(path))
        {
          JIO.SearchAndDeleteFiles(path, "DugisGuideViewerZ\\.lua");
          JIO.SearchAndDeleteFiles(path, "DugisGuideViewerZ\\.lua\\.bak");
          JMessageBox.Show(AppModel.StaticConfig.RepairSuccess);
        }
        else JMessageBox.Show(AppModel.StaticConfig.WowPathNotFound);
      }
      else JMessageBox.Show(AppModel.StaticConfig.WowPathNotFound);
    }

    public static string getNewVersion()
    {
      return AppController.getVersion(AppModel.StaticConfig.NEW_GUIDE_VER, "plugin", "none");
    }

    /// <summary>
    /// Reads the "## Version:" line of the addon's .toc, cleaned, e.g. "## Version: 2.3a" gives
    /// "2.3". With no path, no .toc or no such line, it returns "none".
    /// </summary>
    public static string currentVersion()
    {
      string path = AppModel.Options.installPath;
      if (string.IsNullOrEmpty(path))
      {
        path = DetectInstallPath();
        if (string.IsNullOrEmpty(path)) return "none";
      }

      path = path.Trim('\\');
      string tocPath = path + "\\Interface\\AddOns\\DugisGuideViewerZ\\DugisGuideViewerZ.toc";
      if (File.Exists(tocPath))
      {
        string[] lines = File.ReadAllLines(tocPath);
        foreach (string line in lines)
        {
          if (line.Contains("## Version:")) return StateModel.clearVersion(line.Replace("## Version:", "").Trim());
        }
      }

      return "none";
    }

    public static void CheckForGuideUpdates()
    {
      if (AppModel.State.status != StateModel.StatusOptions.Idle) return;

      AppModel.State.Set("status", StateModel.StatusOptions.CheckingForPluginUpdates);
      // The server version is fetched on the calling thread. With no install path, Set's sleep
      // holds the not-found status for four seconds on that same thread.
      AppModel.State.Set("newestVersion", getNewVersion());
      if (string.IsNullOrEmpty(GetOrDetectInstallPath()))
      {
        AppModel.State.Set("status", StateModel.StatusOptions.NoWOWInstallationFound, 4000);
        AppModel.State.Set("status", StateModel.StatusOptions.Idle);
        return;
      }

      new Thread(new ThreadStart(() =>
      {
        Thread.Sleep(1000);
        AppModel.State.Set("currentVersion", currentVersion());

        // A differing local version sets the new-version flag and returns before the launch step.
        // Otherwise the game starts at most once per run, only with aupdate on and without
        // -autostart.
        if (AppModel.State.IsAvailableNewPluginVersion)
        {
          AppModel.State.shouldShowNewVersionInfo = true;
          AppModel.State.Set("status", StateModel.StatusOptions.NewPluginVersionAvailable, 1500);
          AppModel.State.status = StateModel.StatusOptions.Idle;
          return;
        }

        if (!JWPF.HasArgument("-autostart") && !AppModel.State.wasPerformedGameAutostart && AppModel.Options.aupdate)
        {
          AppModel.State.Set("status", StateModel.StatusOptions.StartingTheGame, 5000);
          LaunchGame();
          AppModel.State.Set("status", StateModel.StatusOptions.Idle);

        }
        // This is set even when nothing was launched, so no later check in this run launches the
        // game.
        AppModel.State.wasPerformedGameAutostart = true;


        AppModel.State.Set("status", StateModel.StatusOptions.Idle);
      })).Start();

    }

    public static void OnDownloadingPluginProgress(double progress)
    {
      AppModel.State.processProgress = progress;
    }

    public static string TempZipFilePath()
    {
      string path = Path.GetTempPath();
      path = path.Trim('\\');
      path = path + "\\TelnovanInstaller\\update.zip";
      return path;
    }


    public static void OnDownloadingPluginCompleted(object sender, UploadValuesCompletedEventArgs e)
    {
      // The timestamp is taken before the error check, so failed downloads also start the
      // CanInstallPlugin wait.
      StateModel.lastPluginUpdateTimeUTC = DateTime.UtcNow;
      
      AppModel.State.Set("status", StateModel.StatusOptions.InstallingAddonInProgress);
      if (e.Error != null)
      {
        AppModel.State.processProgress = 0;
        AppModel.State.Set("status", StateModel.StatusOptions.DownloadingAddonFailed, 20000);
        AppModel.State.Set("online", false);
        AppModel.State.Set("status", StateModel.StatusOptions.Idle);
        return;
      }

      string result = "";
      // Only a body under 1000 bytes is decoded and checked for "Error|". A longer body leaves
      // result empty and passes the check.
      if (e.Result.Length < 1000)
      {
        result = Encoding.UTF8.GetString(e.Result);
      }

      AppModel.State.Set("online", true);

      string tempZipPath = TempZipFilePath();
      if (File.Exists(tempZipPath) && !result.Contains("Error|"))
      {
        // The old addon folder is removed first, so files missing from the new zip do not remain.
        DeletePluginDirectory();
        string path = GetOrDetectInstallPath();
        if (string.IsNullOrEmpty(path))
        {
          AppModel.State.processProgress = 0;
          AppModel.State.Set("status", StateModel.StatusOptions.Idle);
          return;
        }

        path = path.Trim('\\');
        string directory = path + "\\Interface\\AddOns";
        ZipFile zip = ZipFile.Read(tempZipPath);
        int a = 0;
        // Entries resolving outside AddOns are skipped but still advance progress. Progress uses
        // the count before it increments: with 4 entries it reports 0, 25, 50, 75, and it is reset
        // to 0 afterwards.
        foreach (ZipEntry entry in zip)
        {
          string entryFullPath = directory + "\\" + entry.FileName.Replace("/", "\\");
          if (!IsInsideFolder(directory, entryFullPath))
          {
            AppModel.State.processProgress = (100 * (a++ / (double)zip.Count));
            continue;
          }
          entry.Extract(directory, ExtractExistingFileAction.OverwriteSilently);

          AppModel.State.processProgress = (100 * (a++ / (double)zip.Count));

          if (File.Exists(entryFullPath)) File.SetAttributes(entryFullPath, FileAttributes.ReadOnly);
          if (Directory.Exists(entryFullPath))
          {
            DirectoryInfo info = new DirectoryInfo(entryFullPath);
            info.Attributes = FileAttributes.ReadOnly;
          }
        }
        zip.Dispose();

        // Both versions are fetched again so IsAvailableNewPluginVersion reflects the fresh
        // install.
        AppModel.State.Set("currentVersion", currentVersion());
        AppModel.State.Set("newestVersion", getNewVersion());
      }

      AppModel.State.processProgress = 0;
      AppModel.State.Set("status", StateModel.StatusOptions.Done, 2000);
      AppModel.State.Set("status", StateModel.StatusOptions.Idle);
    }

    /// <summary>
    /// Both paths are made absolute, and the base gets one trailing backslash so a sibling such as
    /// "AddOnsX" fails. E.g. base "C:\G\Interface\AddOns" with entry "..\x.lua" resolves to
    /// "C:\G\Interface\x.lua" and is rejected. Case is ignored.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
      string baseFull = Path.GetFullPath(folder).TrimEnd('\\') + "\\";
      string targetFull = Path.GetFullPath(path);
      return targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
    }

    public static bool LaunchGame()
    {
      string launcherPath = GetOrDetectLauncherPath();
      if (!string.IsNullOrEmpty(launcherPath))
      {
        try
        {
          // The return value says whether the launcher file existed before the start attempt. If
          // Process.Start throws, the cannot-start status shows for three seconds and false is
          // returned.
          bool ret = File.Exists(launcherPath);
          Process.Start(launcherPath);
          return ret;
        }
        catch (Exception)
        {
          AppModel.State.Set("status", StateModel.StatusOptions.CannotStartTheGame, 3000);
        }
      }
      return false;
    }

    public static void RunDownloadAndInstallPluginProcess(bool manualRun)
    {
      if (AppModel.State.status != StateModel.StatusOptions.Idle) return;

      AppModel.State.Set("status", StateModel.StatusOptions.DownloadingAddon);
      // Directory.Exists is false for a null path too. A manual run shows the not-found status on
      // a separate thread, because Set sleeps three seconds. An automatic run returns to Idle
      // silently.
      if (!Directory.Exists(GetOrDetectInstallPath()))
      {
        if (manualRun)
        {
          new Thread(new ThreadStart(() =>
          {
            AppModel.State.Set("status", StateModel.StatusOptions.NoWOWInstallationFound, 3000);
            AppModel.State.Set("status", StateModel.StatusOptions.Idle);

          })).Start();


        }
        else AppModel.State.Set("status", StateModel.StatusOptions.Idle);
        return;
      }


      new Thread(new ThreadStart(() =>
      {
        string tempZipPath = TempZipFilePath();
        if (File.Exists(tempZipPath))
        {
          try
          {
            File.Delete(tempZipPath);
          }
          catch (Exception)
          {
          }
        }

        NameValueCollection postVars = new NameValueCollection();
        // User fields are posted only for a non-empty login other than "$$trial".
        if (AppModel.Options.userLogin != "$$trial" && !string.IsNullOrEmpty(AppModel.Options.userLogin))
        {
          postVars.Add("user", AppModel.Options.userLogin);
          postVars.Add("pass", AppModel.Options.userPassword);
        }

        Thread.Sleep(1000);
        // Progress goes to processProgress, and completion goes to OnDownloadingPluginCompleted,
        // which reads the zip at tempZipPath.
        JWebProtocols.JHttp.DownloadFileAsync(AppModel.StaticConfig.DOWNLOAD_PLUGIN_URL, OnDownloadingPluginProgress, OnDownloadingPluginCompleted, tempZipPath, postVars);

      })).Start();
    }
  }
}
