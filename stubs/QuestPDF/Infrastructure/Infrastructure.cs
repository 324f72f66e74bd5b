// Stand-in for QuestPDF (not served here): the infrastructure types that Dalmefen.PdfUtils names.
using System.Collections.Generic;

namespace QuestPDF.Infrastructure;

public enum LicenseType
{
    Professional
}

/// <summary>
/// Info dictionary entries written into a generated document; null entries are left out.
/// </summary>
public class DocumentMetadata
{
    public string? Author { get; set; }
    public string? Creator { get; set; }
    public string? Title { get; set; }
    public string? Subject { get; set; }
    public string? Keywords { get; set; }
}

/// <summary>
/// Font family, size and colour of text; unset values come from the page's default style.
/// </summary>
public class TextStyle
{
    internal string? FontFamily { get; set; }
    internal float? FontSize { get; set; }
    internal string? FontColor { get; set; }

    internal TextStyle Copy() => (TextStyle)MemberwiseClone();

    internal TextStyle Over(TextStyle defaults) => new()
    {
        FontFamily = FontFamily ?? defaults.FontFamily,
        FontSize = FontSize ?? defaults.FontSize,
        FontColor = FontColor ?? defaults.FontColor
    };
}

public interface IDocumentContainer
{
}

/// <summary>
/// A place on the page that takes alignment, padding and one child: a text or a column.
/// </summary>
public interface IContainer
{
}

internal class Container : IContainer
{
    internal bool CenterHorizontally { get; set; }
    internal float PaddingTop { get; set; }
    internal Fluent.TextSpanDescriptor? Text { get; set; }
    internal List<Container>? ColumnItems { get; set; }
}
