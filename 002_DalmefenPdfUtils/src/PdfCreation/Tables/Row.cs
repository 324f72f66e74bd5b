using System;
using System.Collections.Generic;

namespace Dalmefen.PdfUtils.PdfCreation.Tables;

/// <summary>
/// Cells fill the row from the left, skipping columns taken by row spans from the rows above.
/// </summary>
public class Row
{
    internal List<Cell> Cells { get; } = new();

    public Row HeaderCell(string? text, Action<Cell>? configure = null)
    {
        return Add(new Cell(text, true), configure);
    }

    public Row Cell(string? text, Action<Cell>? configure = null)
    {
        return Add(new Cell(text, false), configure);
    }

    private Row Add(Cell cell, Action<Cell>? configure)
    {
        configure?.Invoke(cell);
        Cells.Add(cell);
        return this;
    }
}
