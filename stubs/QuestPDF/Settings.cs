// Stand-in for QuestPDF (not served here): the licence declaration that Dalmefen.PdfUtils makes.
using QuestPDF.Infrastructure;

namespace QuestPDF;

public static class Settings
{
    public static LicenseType? License { get; set; }
}
