/*
 * Holds the app's shared runtime state: status, login and online flags, local and server addon
 * versions, and download progress. statusDisplay turns status into the text the UI shows. Changes
 * made through BindableBase.Set notify listeners. Members such as processProgress are plain
 * fields, so Set cannot reach them and writing them raises no notification.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using System.Diagnostics.Eventing.Reader;

namespace LorlaDor
{
  public class StateModel : BindableBase
  {
    /// <summary>
    /// Idle is -2, and the unnumbered members continue after 7, so NoWOWInstallationFound is 8 and
    /// NewPluginVersionAvailable is 11.
    /// </summary>
    public enum StatusOptions
    {
      Idle = -2,
      DownloadingAddonFailed = -1,
      DownloadingAddon = 0,
      InstallingAddonInProgress = 1,
      InstallingAddonDone = 2,
      CheckingForPluginUpdates = 3,
      InstallingNewInstaller = 4,
      CheckingForInstallerUpdates = 5,
      Done = 6,
      InstallingAddonFailed = 7,
      NoWOWInstallationFound,
      StartingTheGame,
      CannotStartTheGame,
      NewPluginVersionAvailable
    }

    /// <summary>
    /// MinValue keeps CanInstallPlugin true until the first download completes.
    /// </summary>
    public static DateTime lastPluginUpdateTimeUTC = DateTime.MinValue;

    public bool wasPerformedGameAutostart = false;

    public StatusOptions status { get; set; }

    public static bool CanInstallPlugin {
      get
      {
        return (DateTime.UtcNow - lastPluginUpdateTimeUTC).TotalHours >= StaticConfigModel.minimumPluginDownloadInterval_hours;
      }
    }

    public static bool CanInstallInstaller
    {
      get
      {
        // This is measured from the running exe's last write time, so an exe written less than the
        // configured hours ago is not offered an installer update.
        DateTime t = new FileInfo(Process.GetCurrentProcess().MainModule.FileName).LastWriteTimeUtc;
        return (DateTime.UtcNow - t).TotalHours >= StaticConfigModel.minimumInstallerDownloadInterval_hours;
      }
    }

    public bool isLoggedIn { get; set; }

    public bool online { get; set; }

    public StateModel()
    {
      isLoggedIn = false;
      status = StatusOptions.Idle;
      currentVersion = "none";
      newestVersion = "none";
      newInstallerVersionAvailable = false;
      newestInstallerVersion = "";
      online = false;
    }

    public string statusDisplay
    {
      get
      {
        // Idle shows login state, e.g. "Trial user (offline)". Other statuses use their
        // status2text entry, falling back to the enum name.
        if (status == StatusOptions.Idle)
        {
          string txt = this.isLoggedIn ? AppModel.StaticConfig.loggedInText : AppModel.StaticConfig.trialUserText;
          if (!this.online) txt += " " + StaticConfigModel.offlineText;
          return txt;
        }
        else
        {
          if(AppModel.StaticConfig.status2text.ContainsKey(status)) return AppModel.StaticConfig.status2text[status];
          return status.ToString();
        }
      }
    }

    public static string clearVersion(string version)
    {
      // Keeps only digits and dots, e.g. "v1.4.3" gives "1.4.3" and "1.4 beta 2" gives "1.42".
      return System.Text.RegularExpressions.Regex.Replace(version, @"[^0-9\.]", "");
    }

    public string currentVersion { get; set; }

    public string newestVersion { get; set; }

    public bool IsAvailableNewPluginVersion
    {
      get
      {
        // This is plain string inequality. A local "none" against any server version counts as
        // new, and a server "none" never does.
        return currentVersion != newestVersion && newestVersion != "none";
      }
    }



    public string newestInstallerVersion { get; set; }
    public bool newInstallerVersionAvailable { get; set; }


    public double processProgress = 0;
    public bool applicationStarted = false;
    public bool waitingForConnection = false;
    public bool checkingForNewVersion = false;
    public bool updateStarted = false;
    public bool shouldShowNewVersionInfo = false;

    public string playUpdateButtonMode = "";
    public int downloadInstaller_status = 0;


    public override void OnPropertyChange(string propertyName)
    {
      // A change to online re-raises status as well, so bindings on status refresh.
      if (propertyName == "online") Notify("status");
    }



  }
}
