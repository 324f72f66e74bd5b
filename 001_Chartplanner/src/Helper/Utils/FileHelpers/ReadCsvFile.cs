/*
 * Reads a whole delimited text file into memory when constructed. LineContent then splits a
 * requested line on SplitOnChar, which defaults to ';'.
 */
using System;
using System.IO;

namespace Chartplanner.Helper.Utils.FileHelpers
{
  public class ReadCsvFile
  {
    public ReadCsvFile(string csvFile, char splitOnChar = ';')
    {
      if (string.IsNullOrWhiteSpace(csvFile))
      {
        throw new NotSupportedException("no file specified");
      }
      CsvFile = csvFile;
      SplitOnChar = splitOnChar;
      GetLines();
    }

    public char SplitOnChar { get; set; }

    private void GetLines()
    {
      Lines = ReadFile(CsvFile);
    }

    private static string[] ReadFile(string file)
    {
      if (!File.Exists(file))
      {
        // A missing file gives null Lines rather than an exception, so NumOfLinesRead is 0 and
        // LineContent returns null for every index.
        return null;
      }
      return File.ReadAllLines(file);
    }

    public string CsvFile { get; }

    public string[] Lines { get; private set; }

    public int NumOfLinesRead => Lines?.Length ?? 0;

    public string[] LineContent(int lineIndex)
    {
      if (lineIndex >= NumOfLinesRead)
      {
        return null;
      }
      // Splitting happens on each call, so changing SplitOnChar after loading affects later calls.
      return Lines[lineIndex].Split(SplitOnChar);
    }
  }
}
