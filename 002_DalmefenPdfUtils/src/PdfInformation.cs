/*
 * Holds optional document metadata values that the merge copies into the merged PDF.
 */
namespace Dalmefen.PdfUtils;

public class PdfInformation
{
    public string? Author { get; set; }
    public string? Creator { get; set; }
    public string? Title { get; set; }
    public string? Subject { get; set; }
    public string? Keywords { get; set; }
}
