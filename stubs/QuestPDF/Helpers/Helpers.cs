// Stand-in for QuestPDF (not served here): the page sizes and colours that Dalmefen.PdfUtils names.
namespace QuestPDF.Helpers;

/// <summary>
/// A page size in points.
/// </summary>
public class PageSize
{
    internal float Width { get; }
    internal float Height { get; }

    internal PageSize(float width, float height)
    {
        Width = width;
        Height = height;
    }
}

public static class PageSizes
{
    public static PageSize A4 => new(595.28f, 841.89f);
}

/// <summary>
/// Colours as hex strings (#RRGGBB).
/// </summary>
public static class Colors
{
    public const string White = "#FFFFFF";
    public const string Black = "#000000";
}
