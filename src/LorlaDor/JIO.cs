using System.IO;
using System.Text.RegularExpressions;

namespace LorlaDor
{
  public static class JIO
  {
    /// <summary>
    /// Deletes the folder and all in it, read-only entries too, when it exists.
    /// </summary>
    public static void DeleteFolderWithContent(string path)
    {
      if (!Directory.Exists(path)) return;

      var folder = new DirectoryInfo(path);
      foreach (FileSystemInfo info in folder.GetFileSystemInfos("*", SearchOption.AllDirectories))
      {
        info.Attributes &= ~FileAttributes.ReadOnly;
      }
      folder.Attributes &= ~FileAttributes.ReadOnly;
      folder.Delete(true);
    }

    /// <summary>
    /// Deletes each file under the folder and its subfolders whose whole name matches the pattern.
    /// </summary>
    public static void SearchAndDeleteFiles(string folder, string pattern)
    {
      foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
      {
        if (Regex.IsMatch(Path.GetFileName(file), "^(?:" + pattern + ")$")) File.Delete(file);
      }
    }
  }
}
