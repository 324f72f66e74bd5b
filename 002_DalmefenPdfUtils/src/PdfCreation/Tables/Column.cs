using System;

namespace Dalmefen.PdfUtils.PdfCreation.Tables;

/// <summary>
/// A column of an AutoTable: its header, the cell text of each item, and a fixed width in points;
/// columns without a width share the rest of the page equally.
/// </summary>
public class Column<T>
{
    internal string Header { get; }
    internal Func<T, string?> Value { get; }
    internal float? Width { get; }

    public Column(string header, Func<T, string?> value, float? width = null)
    {
        Header = header;
        Value = value;
        Width = width;
    }
}
