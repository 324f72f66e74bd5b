/*
 * Packs every file under rootDir, including subdirectories, into a new zip at destionationFile,
 * replacing any existing file. Entry names are relative to rootDir.
 */
using System.IO;
using System.IO.Compression;
using Chartplanner.Helper.Net;

namespace Chartplanner.Helper.Utils.Zip
{
  public class CreateZipArchive
  {
    public void Create(string rootDir, string destionationFile)
    {
      Check.Argument.IsNotEmpty(destionationFile, nameof(destionationFile));
      Check.Argument.IsNotEmpty(rootDir, nameof(rootDir));

      using (FileStream fileStream = new FileStream(destionationFile, FileMode.Create))
      using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Create, true))
      {
        foreach (var file in Directory.GetFiles(rootDir, "*", SearchOption.AllDirectories))
        {
          // With rootDir C:\data, the file C:\data\a\b.txt becomes \a\b.txt, then a\b.txt after
          // the leading backslash is removed, and is stored as a/b.txt.
          var relativePath = file.Replace(rootDir, "");
          if (relativePath.StartsWith("\\"))
          {
            relativePath = relativePath.Remove(0,1);
          }
          
          var zipArchiveEntry = zipArchive.CreateEntry(relativePath.Replace('\\','/'), CompressionLevel.Optimal);
          using (var writer = new BinaryWriter(zipArchiveEntry.Open()))
          {
            writer.Write(File.ReadAllBytes(file));
            writer.Close();
          }
        }
      }
    }
  }
}
