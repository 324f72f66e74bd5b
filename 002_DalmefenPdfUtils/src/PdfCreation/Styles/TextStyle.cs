namespace Dalmefen.PdfUtils.PdfCreation.Styles;

/// <summary>
/// Heading2 is 16pt bold, Small is 9pt.
/// </summary>
public enum TextStyle
{
    Heading2,
    Small
}
