/*
 * Holds text items in the order added and draws them on a PageWriter one wrapped line at a time.
 * Heading2 uses 16pt bold and every other style 9pt. Center alignment centres the lines and any
 * other value left-aligns them.
 */
using System.Collections.Generic;
using Dalmefen.PdfUtils.PdfCreation.Styles;
using PdfSharp.Drawing;

namespace Dalmefen.PdfUtils.PdfCreation;

/// <summary>
/// Lines of text drawn one below the other, each in its own style and alignment.
/// </summary>
public class TextGroup
{
    private readonly List<(string Text, TextStyle Style, Alignment Alignment)> _items = new();

    public TextGroup Item(string text, TextStyle style, Alignment alignment)
    {
        _items.Add((text, style, alignment));
        return this;
    }

    internal void Draw(PageWriter writer)
    {
        foreach (var (text, style, alignment) in _items)
        {
            var font = style == TextStyle.Heading2
                ? new XFont(PageWriter.FontFamily, 16, XFontStyleEx.Bold)
                : new XFont(PageWriter.FontFamily, 9);
            var lineHeight = font.GetHeight();
            foreach (var line in writer.Wrap(text, font, writer.Width))
            {
                // Each wrapped line is reserved on its own before it is drawn at the writer's
                // current Y.
                writer.Reserve(lineHeight);
                writer.Graphics.DrawString(line, font, XBrushes.Black,
                    new XRect(writer.Left, writer.Y, writer.Width, lineHeight),
                    alignment == Alignment.Center ? XStringFormats.TopCenter : XStringFormats.TopLeft);
                writer.Y += lineHeight;
            }
        }

        // Spacing follows the whole group, not each item.
        writer.Y += PageWriter.Spacing;
    }
}
