using System;
using System.IO;
using System.Linq;

namespace Dalmefen.Helpers.Utils.Zip
{
  internal class ZipPartsHelper
  {
    private readonly string partsFolder;

    public string ResultMessage { get; private set; }

    public ZipPartsHelper(string partsFolder)
    {
      if (!Directory.Exists(partsFolder))
        throw new ArgumentException("parts folder (" + partsFolder + ") does not exist");

      this.partsFolder = partsFolder;
    }

    internal string TryToAssemble()
    {
      ResultMessage = String.Empty;
      // Parts are sorted by name, then by extension length, then as plain strings, so numeric
      // extensions keep their numeric order (".2" sorts before ".10").
      var parts = Directory.GetFiles(partsFolder).OrderBy(n => Path.GetFileNameWithoutExtension(n))
        .ThenBy(n => Path.GetExtension(n).Length).ThenBy(n => n).ToList();

      // no parts
      if (parts.Count() == 0)
      {
        ResultMessage = "No parts available";
        return null;
      }

      // find filename start
      var filenameStart = Path.GetFileNameWithoutExtension(
        parts.First(f => !f.EndsWith(".ntm")));

      // does the combined file already exist? if so, remove it
      string combinedFileName = Path.Combine(partsFolder, filenameStart);
      // An earlier joined file would be picked up as a part, so it is removed and the list read
      // again before counting.
      if (File.Exists(combinedFileName))
      {
        File.Delete(combinedFileName);
        parts = Directory.GetFiles(partsFolder).OrderBy(n => Path.GetFileNameWithoutExtension(n))
          .ThenBy(n => Path.GetExtension(n).Length).ThenBy(n => n).ToList();
      }

      // only one part
      if (parts.Count() < 2)
      {
        ResultMessage = "Only one part available; rest is missing";
        return null;
      }

      // all parts have same filename start
      foreach (string part in parts)
      {
        if (Path.GetFileNameWithoutExtension(part) != filenameStart)
        {
          ResultMessage = "Received part '" + part + "' does not belong to '" + filenameStart + "'";
          return null;
        }
      }

      // files are na rij
      int currentPart = 1;
      foreach (string part in parts)
      {
        // A part with a non-numeric extension stops the join; numbering must run 1, 2, 3 with no
        // gaps.
        if (!Int32.TryParse(Path.GetExtension(part).TrimStart('.'), out int partNumber))
        {
          ResultMessage = "Part '" + part + "' does not have a numeric file extension";
          return null;
        }

        if (partNumber != currentPart)
        {
          ResultMessage = $"Part {currentPart} is missing";
          return null;
        }

        // to next number
        currentPart++;
      }

      // number of files starting at 1
      int numberOfFiles = currentPart - 1;
      // The first part sets the expected size; every part except the last must match it exactly.
      long fileSize = new FileInfo(parts.First()).Length; // grootte van eerste 

      // all are the same size except last one
      for (int i = 2; i <= numberOfFiles - 1; i++)
      {
        string file = parts[i - 1];

        if (new FileInfo(file).Length != fileSize)
        {
          ResultMessage = "Part " + file + " has wrong size; please retry to get that part";
          return null;
        }
      }

      // laatste moet kleiner zijn
      if (new FileInfo(parts[numberOfFiles - 1]).Length >= fileSize)
      {
        ResultMessage = "Last part has same size as the other parts, so one or more parts are missing";
        return null;
      }

      // verenig
      using (var destream = File.Create(combinedFileName))
      {
        foreach (string part in parts)
        {
          using (var inputstream = File.OpenRead(part))
          {
            inputstream.CopyTo(destream);
          }
        }
      }

      return combinedFileName;
    }
  }
}
