using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dalmefen.PdfUtils;
using PdfSharp.Drawing;

namespace DalmefenPdfUtils.Tests;

/// <summary>
/// Makes the tests' small PDFs in a temp folder that is removed afterwards.
/// </summary>
public sealed class TestPdfs : IDisposable
{
    private readonly string _folder = Directory.CreateDirectory(
        Path.Combine(Path.GetTempPath(), "pdfutils-" + Path.GetRandomFileName())).FullName;

    static TestPdfs()
    {
        // The library's first helper sets up PDFsharp's fonts.
        _ = new PdfTextReader();
    }

    public string PathOf(string name) => Path.Combine(_folder, name);

    /// <summary>
    /// One small page per text, the text drawn near its top.
    /// </summary>
    public string WithPages(string name, params string[] pageTexts)
    {
        using var document = new PdfSharp.Pdf.PdfDocument();
        foreach (var text in pageTexts)
        {
            var page = document.AddPage();
            page.Width = XUnit.FromPoint(300);
            page.Height = XUnit.FromPoint(300);
            using var gfx = XGraphics.FromPdfPage(page);
            gfx.DrawString(text, new XFont("Arial", 10), XBrushes.Black, 20, 250);
        }

        document.Save(PathOf(name));
        return PathOf(name);
    }

    /// <summary>
    /// Writes the numbered objects (object 1 the catalog) with a correct cross-reference table.
    /// </summary>
    public string Raw(string name, params string[] objects)
    {
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }

        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(offset => pdf.Append($"{offset:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        File.WriteAllText(PathOf(name), pdf.ToString(), Encoding.ASCII);
        return PathOf(name);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }
}
