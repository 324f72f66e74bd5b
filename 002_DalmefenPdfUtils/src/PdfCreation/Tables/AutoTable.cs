/*
 * Builds a Table from a list of items when ToTable is called, reading Columns at that moment. Each
 * column is fixed-width if it has a width and otherwise one relative share. The table gets a
 * header row plus one row per item.
 */
using System.Collections.Generic;

namespace Dalmefen.PdfUtils.PdfCreation.Tables;

/// <summary>
/// A table with one header row of the column headers and one row per item.
/// </summary>
public class AutoTable<T>
{
    private readonly List<T> _items;

    public List<Column<T>> Columns { get; set; } = new();

    public AutoTable(List<T> items)
    {
        _items = items;
    }

    internal Table ToTable()
    {
        var table = new Table();
        foreach (var column in Columns)
        {
            if (column.Width.HasValue)
            {
                table.AddConstantColumn(column.Width.Value);
            }
            else
            {
                table.AddRelativeColumn(1);
            }
        }

        var header = table.Row();
        foreach (var column in Columns)
        {
            header.HeaderCell(column.Header);
        }

        foreach (var item in _items)
        {
            var row = table.Row();
            foreach (var column in Columns)
            {
                // Null text gives an empty cell, since Cell turns null into empty text.
                row.Cell(column.Value(item));
            }
        }

        return table;
    }
}
