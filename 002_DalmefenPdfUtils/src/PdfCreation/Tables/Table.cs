/*
 * Collects column definitions and rows of cells, and Draw lays them out on a PageWriter. It turns
 * the columns into point widths and places each cell in the grid, marking the slots its spans
 * cover. It then wraps each cell's text to the spanned width and derives row heights. Finally it
 * draws the rows in blocks that no row span crosses, reserving each block's height first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Drawing;

namespace Dalmefen.PdfUtils.PdfCreation.Tables;

/// <summary>
/// A bordered grid: constant columns take their width in points, relative columns share the rest
/// of the page width in proportion. Header cells are bold on grey; long text wraps in its cell.
/// </summary>
public class Table
{
    private const double CellPadding = 3;
    private const double FontSize = 8;

    /// <summary>
    /// Width holds points for a constant column and a share weight for a relative one.
    /// </summary>
    private readonly List<(float Width, bool Relative)> _columns = new();
    private readonly List<Row> _rows = new();

    public Table AddConstantColumn(float width)
    {
        _columns.Add((width, false));
        return this;
    }

    public Table AddRelativeColumn(float width)
    {
        _columns.Add((width, true));
        return this;
    }

    public Row Row()
    {
        var row = new Row();
        _rows.Add(row);
        return row;
    }

    /// <summary>
    /// Rows joined by a row span stay together on one sheet; a cell beyond the last column is left
    /// out.
    /// </summary>
    internal void Draw(PageWriter writer)
    {
        var font = new XFont(PageWriter.FontFamily, FontSize);
        var headerFont = new XFont(PageWriter.FontFamily, FontSize, XFontStyleEx.Bold);
        var lineHeight = font.GetHeight();

        var constantWidth = _columns.Where(c => !c.Relative).Sum(c => c.Width);
        var relativeTotal = _columns.Where(c => c.Relative).Sum(c => c.Width);
        // Relative columns share by weight what the constant columns leave of the writer's width,
        // or nothing if they leave none; e.g. a 300pt writer with one 100pt constant column and
        // weights 1 and 3 gives widths of 50 and 150.
        var widths = _columns
            .Select(c => c.Relative ? Math.Max(0, writer.Width - constantWidth) * c.Width / relativeTotal : c.Width)
            .ToList();

        // Place each cell in the grid: (cell, row, first column, column span, row span, lines).
        var occupied = new HashSet<(int, int)>();
        var placed = new List<(Cell Cell, int Row, int Column, int Columns, int Rows, List<string> Lines)>();
        for (var r = 0; r < _rows.Count; r++)
        {
            var column = 0;
            foreach (var cell in _rows[r].Cells)
            {
                // Columns taken by a row span from a row above are skipped.
                while (occupied.Contains((r, column)))
                {
                    column++;
                }

                // With no column left, the rest of this row's cells are dropped.
                if (column >= widths.Count)
                {
                    break;
                }

                // Spans under 1 count as 1 and are cut at the table's edges; e.g. ColumnSpan 5 at
                // column 2 of 4 covers 2 columns.
                var columns = Math.Min(Math.Max(1, cell.ColumnSpan), widths.Count - column);
                var rows = Math.Min(Math.Max(1, cell.RowSpan), _rows.Count - r);
                for (var dr = 0; dr < rows; dr++)
                {
                    for (var dc = 0; dc < columns; dc++)
                    {
                        occupied.Add((r + dr, column + dc));
                    }
                }

                var width = widths.Skip(column).Take(columns).Sum() - 2 * CellPadding;
                var lines = writer.Wrap(cell.Text, cell.IsHeader ? headerFont : font, width);
                placed.Add((cell, r, column, columns, rows, lines));
                column += columns;
            }
        }

        // A row is as high as its tallest single-row cell; a spanning cell grows its last row.
        var heights = Enumerable.Repeat(lineHeight + 2 * CellPadding, _rows.Count).ToArray();
        // Cells are taken by row span, fewest first, so a spanning cell adds only what its rows
        // still lack; e.g. a two-row cell needing 40 over rows of 15 and 15 adds 10 to the lower
        // row.
        foreach (var p in placed.OrderBy(p => p.Rows))
        {
            var needed = p.Lines.Count * lineHeight + 2 * CellPadding;
            var have = heights.Skip(p.Row).Take(p.Rows).Sum();
            if (needed > have)
            {
                heights[p.Row + p.Rows - 1] += needed - have;
            }
        }

        var start = 0;
        while (start < _rows.Count)
        {
            var end = start;
            // The bound grows with end, so a span starting inside the block extends it; e.g.
            // two-row spans starting in rows 0 and 1 make rows 0 to 2 one block.
            for (var r = start; r <= end; r++)
            {
                end = Math.Max(end, placed.Where(p => p.Row == r).Select(p => r + p.Rows - 1).DefaultIfEmpty(r).Max());
            }

            writer.Reserve(heights.Skip(start).Take(end - start + 1).Sum());
            foreach (var p in placed.Where(p => p.Row >= start && p.Row <= end))
            {
                // Left and top sum the widths and block-row heights before the cell; width and
                // height cover every spanned column and row.
                var rect = new XRect(
                    writer.Left + widths.Take(p.Column).Sum(),
                    writer.Y + heights.Skip(start).Take(p.Row - start).Sum(),
                    widths.Skip(p.Column).Take(p.Columns).Sum(),
                    heights.Skip(p.Row).Take(p.Rows).Sum());
                if (p.Cell.IsHeader)
                {
                    writer.Graphics.DrawRectangle(XBrushes.LightGray, rect);
                }

                writer.Graphics.DrawRectangle(new XPen(XColors.Black, 0.5), rect);
                for (var i = 0; i < p.Lines.Count; i++)
                {
                    writer.Graphics.DrawString(p.Lines[i], p.Cell.IsHeader ? headerFont : font, XBrushes.Black,
                        new XRect(rect.X + CellPadding, rect.Y + CellPadding + i * lineHeight,
                            rect.Width - 2 * CellPadding, lineHeight),
                        XStringFormats.TopLeft);
                }
            }

            writer.Y += heights.Skip(start).Take(end - start + 1).Sum();
            start = end + 1;
        }

        writer.Y += PageWriter.Spacing;
    }
}
