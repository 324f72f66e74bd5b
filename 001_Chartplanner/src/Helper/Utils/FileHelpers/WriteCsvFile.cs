/*
 * Writes the builder's full text to a file, creating it or replacing its content.
 */
using System.IO;
using System.Text;

namespace Chartplanner.Helper.Utils.FileHelpers
{
  public class WriteCsvFile
  {
    public void WriteCsv(string csvFile, StringBuilder lines)
    {
      File.WriteAllText(csvFile, lines.ToString());
    }
  }
}
