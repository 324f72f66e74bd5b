/*
 * Writes a text string to a new PDF using QuestPDF: one A4 page setup with a 40 pt margin, black
 * Times New Roman at the given size, one column item per line.
 */
using System;
using QuestPDF.Fluent;
using QuestPDF.Helpers;

namespace Dalmefen.PdfUtils;

public class PdfCreator : PdfComponentBase
{
    public void CreatePdfFileWithText(string aPdfDestinationPath, string text, int fontSize)
    {
        // "\r\n" is listed before "\r" and "\n", so a Windows line break counts as one break. None
        // keeps empty lines: "a\r\n\r\nb" gives "a", "" and "b".
        var lines = text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

        Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(40);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x
                            .FontFamily("Times New Roman")
                            .FontSize(fontSize)
                            .FontColor(Colors.Black));

                    page.Content()
                        .Column(column =>
                        {
                            foreach (var line in lines)
                            {
                                column.Item().Text(line);
                            }
                        });
                });
            })
            .GeneratePdf(aPdfDestinationPath);
    }
}
