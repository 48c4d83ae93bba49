/*
 * Reads, writes and removes string values under a subkey of a given registry root, opening the
 * subkey anew and disposing it on each call.
 */
using Microsoft.Win32;

namespace LorlaDor
{
  public static class JRegistry
  {
    /// <summary>
    /// The value, or null when the key or the value is missing.
    /// </summary>
    public static string GetValue(RegistryKey root, string key, string name)
    {
      using (RegistryKey k = root.OpenSubKey(key))
      {
        return k?.GetValue(name)?.ToString();
      }
    }

    public static string GetValue(RegistryKey root, string key, string name, string defaultValue)
    {
      return GetValue(root, key, name) ?? defaultValue;
    }

    public static void SaveValue(RegistryKey root, string key, string name, string value)
    {
      // CreateSubKey opens the key for writing, and creates it along with any missing parents when
      // it is absent.
      using (RegistryKey k = root.CreateSubKey(key))
      {
        k.SetValue(name, value);
      }
    }

    public static void DeleteValue(RegistryKey root, string key, string name)
    {
      // Opened writable, because deleting needs write access; a missing key or value is passed
      // over without error.
      using (RegistryKey k = root.OpenSubKey(key, true))
      {
        k?.DeleteValue(name, false);
      }
    }
  }
}
