/*
 * Opens a PDF with PdfSharp and reads each page's content elements, so a file PdfSharp cannot
 * parse makes this throw.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Dalmefen.PdfUtils;

public class PdfValidator : PdfComponentBase
{
    public void Validate(string pdfFile)
    {
        using (var pdfDocument = PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import))
        {
            var pageCount = pdfDocument.PageCount;
            for (var i = 0; i < pageCount; i++)
            {
                var contents = pdfDocument.Pages[i].Contents.Elements;
            }
        }
    }
}
