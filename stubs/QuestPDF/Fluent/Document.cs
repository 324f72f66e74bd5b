// Stand-in for QuestPDF (not served here): builds a document from pages of text and columns and
// draws it with PDFsharp. Layout is plain: items stack from the top, long text wraps at spaces and
// flows onto a new page of the same size when the page is full.
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public class Document
{
    private readonly List<PageDescriptor> _pages;
    private DocumentMetadata? _metadata;

    private Document(List<PageDescriptor> pages)
    {
        _pages = pages;
    }

    public static Document Create(Action<IDocumentContainer> handler)
    {
        var container = new DocumentContainer();
        handler(container);
        return new Document(container.Pages);
    }

    public Document WithMetadata(DocumentMetadata metadata)
    {
        _metadata = metadata;
        return this;
    }

    public void GeneratePdf(string filePath)
    {
        using var pdf = new PdfSharp.Pdf.PdfDocument();
        if (_metadata != null)
        {
            foreach (var (key, value) in new[]
                     {
                         ("/Author", _metadata.Author), ("/Creator", _metadata.Creator), ("/Title", _metadata.Title),
                         ("/Subject", _metadata.Subject), ("/Keywords", _metadata.Keywords)
                     })
            {
                if (value != null)
                {
                    pdf.Info.Elements.SetString(key, value);
                }
            }
        }

        foreach (var page in _pages)
        {
            page.Render(pdf);
        }

        pdf.Save(filePath);
    }
}

internal class DocumentContainer : IDocumentContainer
{
    internal List<PageDescriptor> Pages { get; } = new();
}

public static class DocumentContainerExtensions
{
    public static void Page(this IDocumentContainer container, Action<PageDescriptor> handler)
    {
        var page = new PageDescriptor();
        handler(page);
        ((DocumentContainer)container).Pages.Add(page);
    }
}

public class PageDescriptor
{
    private PageSize _size = PageSizes.A4;
    private float _margin;
    private string? _pageColor;
    private TextStyle _defaultTextStyle = new();
    private readonly Container _content = new();

    public void Size(PageSize pageSize) => _size = pageSize;

    public void Margin(float value) => _margin = value;

    public void PageColor(string color) => _pageColor = color;

    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => _defaultTextStyle = handler(new TextStyle());

    public IContainer Content() => _content;

    internal void Render(PdfSharp.Pdf.PdfDocument pdf)
    {
        var gfx = AddPage(pdf);
        var y = (double)_margin;
        Render(pdf, _content, false, ref gfx, ref y);
        gfx.Dispose();
    }

    private void Render(PdfSharp.Pdf.PdfDocument pdf, Container container, bool center, ref XGraphics gfx,
        ref double y)
    {
        center |= container.CenterHorizontally;
        y += container.PaddingTop;

        if (container.Text != null)
        {
            var style = container.Text.Style.Over(_defaultTextStyle);
            var font = new XFont(style.FontFamily ?? "Arial", style.FontSize ?? 12);
            var brush = new XSolidBrush(ParseColor(style.FontColor ?? Colors.Black));
            var width = _size.Width - 2 * _margin;
            var lineHeight = font.GetHeight();

            foreach (var line in Wrap(gfx, container.Text.Text, font, width))
            {
                if (y + lineHeight > _size.Height - _margin && y > _margin)
                {
                    gfx.Dispose();
                    gfx = AddPage(pdf);
                    y = _margin;
                }

                if (line.Length > 0)
                {
                    gfx.DrawString(line, font, brush, new XRect(_margin, y, width, lineHeight),
                        center ? XStringFormats.TopCenter : XStringFormats.TopLeft);
                }

                y += lineHeight;
            }
        }

        foreach (var item in container.ColumnItems ?? new List<Container>())
        {
            Render(pdf, item, center, ref gfx, ref y);
        }
    }

    private XGraphics AddPage(PdfSharp.Pdf.PdfDocument pdf)
    {
        var page = pdf.AddPage();
        page.Width = XUnit.FromPoint(_size.Width);
        page.Height = XUnit.FromPoint(_size.Height);
        var gfx = XGraphics.FromPdfPage(page);
        if (_pageColor != null)
        {
            gfx.DrawRectangle(new XSolidBrush(ParseColor(_pageColor)), 0, 0, _size.Width, _size.Height);
        }

        return gfx;
    }

    /// <summary>
    /// Breaks text at spaces into lines no wider than width; a single word wider than that keeps
    /// its own line.
    /// </summary>
    private static List<string> Wrap(XGraphics gfx, string text, XFont font, double width)
    {
        var lines = new List<string>();
        var line = "";
        foreach (var word in text.Split(' '))
        {
            var candidate = line.Length == 0 ? word : line + " " + word;
            if (line.Length > 0 && gfx.MeasureString(candidate, font).Width > width)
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

    /// <summary>
    /// Reads #RRGGBB or #AARRGGBB.
    /// </summary>
    private static XColor ParseColor(string color)
    {
        var hex = color.TrimStart('#');
        var argb = Convert.ToUInt32(hex, 16);
        if (hex.Length == 6)
        {
            argb |= 0xFF000000;
        }

        return XColor.FromArgb(unchecked((int)argb));
    }
}

public class ColumnDescriptor
{
    internal List<Container> Items { get; } = new();

    public IContainer Item()
    {
        var item = new Container();
        Items.Add(item);
        return item;
    }
}

public class TextSpanDescriptor
{
    internal string Text { get; }
    internal TextStyle Style { get; } = new();

    internal TextSpanDescriptor(string text)
    {
        Text = text;
    }

    public TextSpanDescriptor FontFamily(string value)
    {
        Style.FontFamily = value;
        return this;
    }

    public TextSpanDescriptor FontSize(float value)
    {
        Style.FontSize = value;
        return this;
    }

    public TextSpanDescriptor FontColor(string value)
    {
        Style.FontColor = value;
        return this;
    }
}

public static class ContainerExtensions
{
    /// <summary>
    /// Returns the container unchanged in this stub, unlike QuestPDF, which wraps it in a
    /// top-alignment element; here content always stacks from the top anyway.
    /// </summary>
    public static IContainer AlignTop(this IContainer container) => container;

    public static IContainer AlignCenter(this IContainer container)
    {
        ((Container)container).CenterHorizontally = true;
        return container;
    }

    public static IContainer PaddingTop(this IContainer container, float value)
    {
        ((Container)container).PaddingTop += value;
        return container;
    }

    public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
    {
        var column = new ColumnDescriptor();
        handler(column);
        ((Container)container).ColumnItems = column.Items;
    }

    /// <summary>
    /// In this stub a second Text call silently replaces the first, and a container may hold both a
    /// text and a column, drawn text first; QuestPDF throws when a single-child container is given
    /// a second child.
    /// </summary>
    public static TextSpanDescriptor Text(this IContainer container, string text)
    {
        var span = new TextSpanDescriptor(text);
        ((Container)container).Text = span;
        return span;
    }
}

public static class TextStyleExtensions
{
    public static TextStyle FontFamily(this TextStyle style, string value)
    {
        var copy = style.Copy();
        copy.FontFamily = value;
        return copy;
    }

    public static TextStyle FontSize(this TextStyle style, float value)
    {
        var copy = style.Copy();
        copy.FontSize = value;
        return copy;
    }

    public static TextStyle FontColor(this TextStyle style, string value)
    {
        var copy = style.Copy();
        copy.FontColor = value;
        return copy;
    }
}
