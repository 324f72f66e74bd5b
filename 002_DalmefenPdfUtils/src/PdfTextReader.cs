/*
 * Extracts a PDF's text with PdfPig, rebuilding lines by grouping words that share a rounded
 * baseline.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UglyToad.PdfPig;

namespace Dalmefen.PdfUtils;

public class PdfTextReader : PdfComponentBase
{
    /// <summary>
    /// Each rebuilt line is followed by a line break; pages follow each other with no separator.
    /// </summary>
    public string GetAllText(string sourcePdf)
    {
        var stringBuilder = new StringBuilder();
        var pdfLines = GetLines(sourcePdf);
        foreach (var pdfLine in pdfLines)
        {
            stringBuilder.AppendLine(pdfLine);
        }

        return stringBuilder.ToString();
    }

    private List<string> GetLines(string sourcePdf)
    {
        var lines = new List<string>();

        using (var pdf = PdfDocument.Open(sourcePdf))
        {
            foreach (var page in pdf.GetPages())
            {
                // Group words by Y-coordinate form a "row"
                var lineElements = page
                    .GetWords()
                    .GroupBy(word => System.Math.Round(word.BoundingBox.Bottom, 2))
                    // Order the rows from the top of the page to the bottom
                    .OrderByDescending(group => group.Key);
                foreach (var lineElement in lineElements)
                {
                    lines.Add(string.Join(" ", lineElement.Select(word => word.Text)));
                }
            }
        }

        return lines;
    }
}
