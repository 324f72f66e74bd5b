/*
 * Stamps a small text line under every page of a PDF and replaces the file with the result.
 */
using System.IO;
using QuestPDF.Fluent;
using QuestPDF.Helpers;

namespace Dalmefen.PdfUtils;

public class PdfWatermarkHelper : PdfComponentBase
{
    public void AddWatermarkLayerWithText(string pdfFile, string watermarkText)
    {
        var fullPath = Path.GetFullPath(pdfFile);

        using var tempWatermarkFile = new TempFile(".pdf");
        using var tempFile = new TempFile(".pdf");

        // Builds a one-page A4 overlay with the text centred 23 pt below the top edge, in 6 pt
        // black Times New Roman.
        Document
            .Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Content()
                        .AlignTop()
                        .AlignCenter()
                        .PaddingTop(23.0f)
                        .Text(watermarkText)
                        .FontFamily("Times New Roman")
                        .FontSize(6)
                        .FontColor(Colors.Black);
                });
            })
            .GeneratePdf(tempWatermarkFile.Path);

        // The overlay's page 1 is repeated under every target page from 1 to the last; underlaying
        // puts it beneath existing content. The result goes to a temp file first and is then
        // copied over the original.
        DocumentOperation.LoadFile(fullPath)
            .UnderlayFile(new()
            {
                FilePath = tempWatermarkFile.Path,
                TargetPages = "1-z",
                SourcePages = "1",
                RepeatSourcePages = "1"
            })
            .Save(tempFile.Path);

        File.Copy(tempFile.Path, fullPath, true);
    }
}
