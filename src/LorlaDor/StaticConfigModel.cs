/*
 * Fixed configuration read through AppModel.StaticConfig, or directly for static members. It holds
 * server endpoints, the built-in installer version, UI and status texts, timer periods, download
 * throttles and CSS fragments for the HTML content.
 */
using System.Windows;
using System.Windows.Controls;

using System.Collections.Generic;

namespace LorlaDor
{
  public class StaticConfigModel : BindableBase
  {
    public static string MainWindowTitle
    {
      get
      {
        return "TelnovanGuides Installer";
      }
    }


    /** Static settings **/
    public string topPictureImage { get; set; }
    public string bottomPictureImage { get; set; }

    /// <summary>
    /// This is compared as a string with the cleaned server version. It must stay in
    /// digits-and-dots form, or an update is always reported.
    /// </summary>
    public string INSTALLER_VERSION { get; set; }
    public string LOGIN_URL = "https://guide-vendor.example/api/dlCheckUser";
    /// <summary>
    /// The installer and guide versions share one endpoint; getVersion takes the second or third
    /// '|' field of its reply.
    /// </summary>
    public string INSTALLER_VER = "https://guide-vendor.example/api/dlVersion";
    public string NEW_GUIDE_VER = "https://guide-vendor.example/api/dlVersion";
    public string GET_CHANGELOG = "https://guide-vendor.example/api/dlVersion";
    public string DOWNLOAD_PLUGIN_URL = "https://guide-vendor.example/api/dlGuide";
    public string DOWNLOAD_INSTALLER_URL = "https://guide-vendor.example/api/dlInstaller";
    public string NotifyIconTooltip = "LorlaDor";
    public string UnableConnectInfo = "Unable connect. Please try again later.";
    /// <summary>
    /// Text for each non-Idle status. The Idle text is built in StateModel.statusDisplay.
    /// </summary>
    public Dictionary<StateModel.StatusOptions, string> status2text = new Dictionary<StateModel.StatusOptions, string>
    {{StateModel.StatusOptions.CannotStartTheGame, "Cannot start the game."},
{StateModel.StatusOptions.CheckingForInstallerUpdates, "Checking for installer updates."},
{StateModel.StatusOptions.CheckingForPluginUpdates, "Checking for plugin updates."},
{StateModel.StatusOptions.Done, "Done."},
{StateModel.StatusOptions.DownloadingAddon, "Downloading addon."},
{StateModel.StatusOptions.DownloadingAddonFailed, "Downloading addon failed."},
{StateModel.StatusOptions.InstallingAddonDone, "Installing addon done."},
{StateModel.StatusOptions.InstallingAddonFailed, "Installing addon failed."},
{StateModel.StatusOptions.InstallingAddonInProgress, "Installing addon in progress."},
{StateModel.StatusOptions.InstallingNewInstaller, "Installing new installer."},
{StateModel.StatusOptions.NoWOWInstallationFound, "WOW installation was not found. Please check settings."},
{StateModel.StatusOptions.StartingTheGame, "Starting the game."},
{StateModel.StatusOptions.NewPluginVersionAvailable, "New addon version is available."}
    };

    public string loggedInText = "Ready to play";
    public string trialUserText = "Trial user";

    /// <summary>
    /// Static initializers run in textual order, so each unit must come before the values built
    /// from it, or those values would read 0. One hour is 3,600,000 ms, and twelve hours is
    /// 43,200,000 ms, well inside int.
    /// </summary>
    private static int oneSecond_ms = 1000;
    private static int oneMinute_ms = 60 * oneSecond_ms;
    private static int oneHour_ms = oneMinute_ms * 60;
    public static int timerUpdateNewImages_ms = oneHour_ms * 4;
    public static int timerUpdateRssAndLogin_ms = oneHour_ms * 4;
    public static int timerPluginAndInstallerUpdates_ms = oneHour_ms * 12;
    public static int timerLoadMissingResources_ms = oneSecond_ms * 10;
    public static int timerGeneral_ms = 10;

    /// <summary>
    /// Hours that must pass since the last addon download, or since the exe was last written,
    /// before another addon download or installer update is allowed.
    /// </summary>
    public static double minimumPluginDownloadInterval_hours = 5;
    public static double minimumInstallerDownloadInterval_hours = 5;

    public static string offlineText = "(offline)";

    /// <summary>
    /// Built from verbatim strings, where doubled quotes produce the quote marks around href
    /// values.
    /// </summary>
    public string defaultReply = @"<html><head></head><body>" +
@"<div class='h2'><b>Welcome, Trial User!</div>" +
@"<div>" +
@"<b>Available:</b> " +
@"</div>" +
@"<div>1-40 Leveling Guide <b>FREE</b></div>" +
@"<div>Seasonal Events Guide<b> FREE</b></div>" +
@"<div><b>Products:</b></div>" +
@"<div><a href=""https://www.guide-vendor.example/wow-leveling-guides/"" >1-120 Leveling Guides</a></div>" +
@"<div><a href =""https://www.guide-vendor.example/wow-loremaster-dungeon/"" >Loremaster & Dungeon Guides</a></div>" +
@"<div><a href =""https://www.guide-vendor.example/wow-dailies-events/"" >Dailies & Events Guides</a></div>" +
@"<div><a href =""https://www.guide-vendor.example/wow-profession-achievement/"" >Achievement & Profession Guides</a></div>" +
@"</body></html>";


    public string RepairSuccess = "Repair has been completed successfully.";
    public string WowPathNotFound = "WOW installation path not found. Please check settings.";

    public bool autodetectPathsOnFirstRun = true;

    /// <summary>
    /// commonPart sets the base font and is prefixed to both default style sets. The light variants
    /// are empty, so only the dark theme adds colour rules.
    /// </summary>
    public static string commonPart = @"*{font-family: 'Times New Roman', Times, serif;} ";
    public static string defaultPartLogin = commonPart + @"*{margin:0px; padding:0px;} div{ font-size:13px; padding-bottom:2px;} .date{font-size:11px;} body {padding:0px} .h2{font-size:16px;}";
    public static string defaultPartNews = commonPart + @"*{margin:0px; padding:0px; font-size:16px; padding-bottom:3px;} .date {font-size:13px;}  body {padding:0px}";

    public static string browserLoginDarkCSS = "body{color:#fff;} *{color:#fff;} a{color:#eedd99;}";
    public static string browserLoginLightCSS = "";

    public static string browserNewsDarkCSS = "*{color:#fff;} b{color:#fff;} a{color:#eedd99;}";
    public static string browserNewsLightCSS = "";

    public StaticConfigModel()
    {
      INSTALLER_VERSION = "1.4.3";
      this.topPictureImage = "https://guide-vendor.example/installer/banners/small.png";
      this.bottomPictureImage = "https://guide-vendor.example/installer/banners/large.png";
    }
  }
}
