using System.IO;

namespace Chartplanner.Helper.Net
{
  public class FileExtensions
  {
    /// <summary>
    /// Deletes the file at path only if it exists, so calling it again does nothing.
    /// </summary>
    public static void DeleteIfExists(string path)
    {
      if (File.Exists(path))
      {
        File.Delete(path);
      }
    }
  }
}
