/*
 * Persists user settings in the app's key under HKEY_CURRENT_USER and supplies reflection-based
 * change notification to the models. OptionsModel reads every value with a default in its
 * constructor. After that, each change made through Set reaches OnPropertyChange, which writes all
 * values back and applies side effects such as the Run key and the theme. BindableBase.Set assigns
 * a property by name, notifies listeners, and can then sleep to hold a status on screen.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace LorlaDor
{
  public class OptionsModel : BindableBase
  {
    public static AppModel obj = new AppModel();

    // login ----------------
    public string userLogin { get; set; }
    public string userPassword { get; set; }

    // paths ----------------
    public string launcherPath { get; set; }
    public string installPath { get; set; }

    // options ----------------
    public bool aupdate { get; set; }
    public bool autoStart {get; set;}
    public bool autoGuidesUpdate { get; set; }
    public bool minimizeOnClose { get; set; }
    public bool darkTheme { get; set; }
    public bool transparencyEffect { get; set; }
    public bool firstTime3 { get; set; }


    public OptionsModel()
    {
      // Booleans are stored as "1" or "0". firstTime3 defaults to true when absent and is written
      // as "0" straight away, so it reads true only on the first run.
      aupdate = GetBoolOptionFromRegistry("aupdate", true);
      autoStart = GetBoolOptionFromRegistry("autoStart_v3", false);
      autoGuidesUpdate = GetBoolOptionFromRegistry("autoGuidesUpdate", true);
      minimizeOnClose = GetBoolOptionFromRegistry("minimizeOnClose_v3", false);
      darkTheme = GetBoolOptionFromRegistry("darkTheme", true);
      transparencyEffect = GetBoolOptionFromRegistry("transparencyEffect", true);
      firstTime3 = GetBoolOptionFromRegistry("firstTime3", true);

      installPath = GetOptionFromRegistry("installPath", "");
      // This is stored under "launchPath", not the property name; SaveValuesToRegistry writes the
      // same name.
      launcherPath = GetOptionFromRegistry("launchPath", "");

      userLogin = GetOptionFromRegistry("user", "");
      userPassword = UnprotectPassword(GetOptionFromRegistry("pass", ""));

      SetOptionToRegistry("firstTime3", "0");
    }

    public override void OnPropertyChange(string propertyName)
    {
      // Every change rewrites all options, including the newly encrypted password.
      SaveValuesToRegistry();

      if (propertyName == "autoStart")
      {
        InstalatorController.UpdateAppAutostarting();
      }

      if (propertyName == "darkTheme" || propertyName == "transparencyEffect")
      {
        AppModel.mainWindow.UpdateTheme();
        // The options window is refreshed only while it exists and is visible.
        if (AppModel.mainWindow.options != null && AppModel.mainWindow.options.Visibility == Visibility.Visible)
        {
          AppModel.mainWindow.options.UpdateTheme();
        }
      }

    }

    public string GetOptionFromRegistry(string optionName, string defaultValue)
    {
      return JRegistry.GetValue(Microsoft.Win32.Registry.CurrentUser, "TelnovanInstaller", optionName, defaultValue);
    }
    public bool GetBoolOptionFromRegistry(string optionName, bool defaultValue)
    {
      // Any stored value other than "1" reads as false, e.g. "true".
      return JRegistry.GetValue(Microsoft.Win32.Registry.CurrentUser, "TelnovanInstaller", optionName, defaultValue ? "1" : "0") == "1";
    }

    public void SetOptionToRegistry(string optionName, string value)
    {
      JRegistry.SaveValue(Microsoft.Win32.Registry.CurrentUser, "TelnovanInstaller", optionName, value);
    }
    public void SetBoolOptionToRegistry(string optionName, bool value)
    {
      JRegistry.SaveValue(Microsoft.Win32.Registry.CurrentUser, "TelnovanInstaller", optionName, value ? "1" : "0");
    }

    // The password is stored encrypted for the current Windows user (DPAPI). A value that does not
    // decrypt, such as one saved in plain text before, is read as it is and encrypted at the next save.
    private static string ProtectPassword(string password)
    {
      return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
    }
    private static string UnprotectPassword(string stored)
    {
      try
      {
        // Under another Windows account or on another machine, decryption fails and the stored
        // base64 text itself is returned as the password.
        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
      }
      catch (Exception)
      {
        return stored;
      }
    }
    public void SaveValuesToRegistry()
    {
      // options ----------------

      SetBoolOptionToRegistry("aupdate", aupdate);
      SetBoolOptionToRegistry("autoStart_v3", autoStart);
      SetBoolOptionToRegistry("autoGuidesUpdate", autoGuidesUpdate);
      SetBoolOptionToRegistry("minimizeOnClose_v3", minimizeOnClose);
      SetBoolOptionToRegistry("darkTheme", darkTheme);
      SetBoolOptionToRegistry("transparencyEffect", transparencyEffect);

      SetOptionToRegistry("installPath", installPath);
      SetOptionToRegistry("launchPath", launcherPath);

      SetOptionToRegistry("user", userLogin);
      SetOptionToRegistry("pass", ProtectPassword(userPassword));
    }



  }

  public class BindableBase : System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// An unknown name is ignored, but the sleep still happens. The sleep blocks the calling
    /// thread, e.g. Set("status", Done, 2000) keeps Done showing for two seconds before the next
    /// Set.
    /// </summary>
    public void Set(string propertyName, object value, int sleepAfterSet_ms)
    {
      Type type = GetType();
      if (type.GetProperty(propertyName) != null)
      {
        type.GetProperty(propertyName).SetValue(this, value);
        this.Notify(propertyName);
      }


      if(sleepAfterSet_ms > 0) System.Threading.Thread.Sleep(sleepAfterSet_ms);
      
    }

    public void Set(string propertyName, object value)
    {
      Set(propertyName, value, 0);
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// After the named property, every property whose name ends in "Display" is raised too, so
    /// derived text like statusDisplay refreshes on any change. OnPropertyChange runs even when
    /// there are no listeners.
    /// </summary>
    public void Notify(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        Type type = GetType();
        System.Reflection.PropertyInfo[] properties = type.GetProperties();
        foreach (var property in properties)
        {
          if (property.Name.EndsWith("Display")) this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property.Name));
        }
      }
      this.OnPropertyChange(propertyName);


    }

    /// <summary>
    /// Subclasses override this to react to a change; here it does nothing.
    /// </summary>
    public virtual void OnPropertyChange(string propertyName)
    {

    }


  }

}
