using System;
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace Dalmefen.PdfUtils.PdfCreation;

/// <summary>
/// Keeps the drawing position on the current sheet and adds a sheet of the same orientation when
/// the next block does not fit.
/// </summary>
internal class PageWriter : IDisposable
{
    private const double Margin = 40;
    private const double A4Width = 595.28;
    private const double A4Height = 841.89;

    /// <summary>
    /// Served by Windows and, elsewhere, by a sans face from the font folders.
    /// </summary>
    public const string FontFamily = "Arial";

    /// <summary>
    /// Space left below each text group and table.
    /// </summary>
    public const double Spacing = 10;

    private readonly PdfSharp.Pdf.PdfDocument _pdf;
    private readonly PageOrientation _orientation;

    public XGraphics Graphics { get; private set; } = null!;
    public double Y { get; set; }
    public double Left => Margin;
    public double Width => Graphics.PageSize.Width - 2 * Margin;

    public PageWriter(PdfSharp.Pdf.PdfDocument pdf, PageOrientation orientation)
    {
        _pdf = pdf;
        _orientation = orientation;
        NewSheet();
    }

    /// <summary>
    /// Moves to a new sheet when height does not fit below Y; a block taller than a whole sheet is
    /// drawn anyway.
    /// </summary>
    public void Reserve(double height)
    {
        if (Y + height > Graphics.PageSize.Height - Margin && Y > Margin)
        {
            NewSheet();
        }
    }

    /// <summary>
    /// Breaks text at spaces into lines no wider than width; a single word wider than that keeps
    /// its own line.
    /// </summary>
    public List<string> Wrap(string text, XFont font, double width)
    {
        var lines = new List<string>();
        var line = "";
        foreach (var word in text.Split(' '))
        {
            var candidate = line.Length == 0 ? word : line + " " + word;
            if (line.Length > 0 && Graphics.MeasureString(candidate, font).Width > width)
            {
                lines.Add(line);
                line = word;
            }
            else
            {
                line = candidate;
            }
        }

        lines.Add(line);
        return lines;
    }

    private void NewSheet()
    {
        Graphics?.Dispose();
        var page = _pdf.AddPage();
        var landscape = _orientation == PageOrientation.Landscape;
        page.Width = XUnit.FromPoint(landscape ? A4Height : A4Width);
        page.Height = XUnit.FromPoint(landscape ? A4Width : A4Height);
        Graphics = XGraphics.FromPdfPage(page);
        Y = Margin;
    }

    public void Dispose()
    {
        Graphics.Dispose();
    }
}
