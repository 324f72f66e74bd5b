/*
 * Writes an inclusive page range of a source PDF to a destination path with QuestPDF, for example
 * pages 3 to 5 as "3-5".
 */
using QuestPDF.Fluent;

namespace Dalmefen.PdfUtils;

public class PdfPageAppender : PdfComponentBase
{
    public void AppendPagesFromSourcePdfToDestinationPdf(
        string sourcePdfPath, string destinationPdfPath, int startPage, int endPage)
    {
        var ranges=$"{startPage}-{endPage}";
        DocumentOperation.LoadFile(sourcePdfPath)
            .TakePages(ranges)
            .Save(destinationPdfPath);
    }
}
