/*
 * Extension that deletes the file at a path string only when File.Exists finds it.
 */
using System.IO;

namespace Chartplanner.Helper.Net
{
  public static class FileExtensions
  {
    public static void DeleteIfExists(this string path)
    {
      if (File.Exists(path))
      {
        File.Delete(path);
      }
    }
  }
}
