using System.Collections.Generic;

namespace Dalmefen.PdfUtils.PdfCreation;

/// <summary>
/// A document built page by page from text groups and tables, drawn with PDFsharp when generated.
/// </summary>
public class PdfDocument : PdfComponentBase
{
    private readonly List<Page> _pages = new();

    public Page Page()
    {
        var page = new Page();
        _pages.Add(page);
        return page;
    }

    /// <summary>
    /// Each page starts a new sheet; content that does not fit flows onto further sheets of the
    /// same orientation.
    /// </summary>
    public void GeneratePdf(string filePath)
    {
        using var pdf = new PdfSharp.Pdf.PdfDocument();
        foreach (var page in _pages)
        {
            page.Draw(pdf);
        }

        pdf.Save(filePath);
    }
}
