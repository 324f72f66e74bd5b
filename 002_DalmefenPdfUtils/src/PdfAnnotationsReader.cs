/*
 * Returns the target page numbers of the link annotations on page 1 of a PDF, read with PdfPig,
 * and also reports the document's page count.
 */
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Actions;
using UglyToad.PdfPig.Annotations;
using System.Collections.Generic;

namespace Dalmefen.PdfUtils;

public class PdfAnnotationsReader : PdfComponentBase
{
    /// <summary>
    /// Only GoTo links with a destination page from 1 up to the page count are kept, sorted
    /// ascending and with duplicates kept. When GetAnnotations gives null, an empty list is
    /// returned.
    /// </summary>
    public List<int> ExtractPageReferencesFromFirstPageAnnotations(string pdfFile, out int numberOfPagesInPdf)
    {
        using var pdfDocument = PdfDocument.Open(pdfFile);
        numberOfPagesInPdf = pdfDocument.NumberOfPages;
        return pdfDocument.GetPage(1)
            .GetAnnotations()?.OfType<Annotation>().Where(a => a.Type == AnnotationType.Link)
            .Select(a => a.Action).OfType<GoToAction>().Where(a => a.Destination?.PageNumber > 0).Select(a => a.Destination.PageNumber)
            .Where(page => page <= pdfDocument.NumberOfPages).OrderBy(p => p).ToList() ?? new List<int>();
    }
}
