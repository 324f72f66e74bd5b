namespace Dalmefen.PdfUtils.PdfCreation.Tables;

/// <summary>
/// A table cell; spans count columns to the right and rows downward.
/// </summary>
public class Cell
{
    internal string Text { get; }
    internal bool IsHeader { get; }

    public int ColumnSpan { get; set; } = 1;
    public int RowSpan { get; set; } = 1;

    internal Cell(string? text, bool isHeader)
    {
        Text = text ?? "";
        IsHeader = isHeader;
    }
}
