/*
 * Writes two one-page PDFs into a throwaway data folder and checks
 * MergePdfController.MergeTracings. One tracing comes back with its text unchanged. Two come back
 * as a two-page document whose title names the week string.
 */
using System.IO;
using System.Linq;
using Chartplanner.DbModel;
using Chartplanner.Storage;
using Chartplanner.Storage.Locations;
using Chartplanner.Utils;
using Dalmefen.PdfUtils;
using Xunit;

namespace Chartplanner.Tests
{
    public class NtmPrintTests
    {
        // A week's tracings print as one PDF: a single file as it is, several merged with the
        // week in the title.
        [Fact]
        public void MergeTracings_PrintsOneFileAsItIsAndMergesSeveral()
        {
            IO.OverrideStorageRootForTest();
            try
            {
                // Each PDF is written under NtmLocations.FullNtmFolderPath, while its graphic's
                // Url holds only the file name, so the merge finds the files there.
                var graphics = new[] { "t1.pdf", "t2.pdf" }.Select(name =>
                {
                    new PdfCreator().CreatePdfFileWithText(Path.Combine(NtmLocations.FullNtmFolderPath, name), name, 10);
                    return new NtmCorrectionGraphic { Type = "tracing", Url = name };
                }).ToList();

                var single = MergePdfController.MergeTracings(graphics.Take(1), "12-2024");
                var merged = MergePdfController.MergeTracings(graphics, "12-2024");

                Assert.Equal("t1.pdf" + System.Environment.NewLine, new PdfTextReader().GetAllText(single));
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(merged))
                {
                    Assert.Equal(2, pdf.NumberOfPages);
                    Assert.Equal("NTM tracings 12-2024", pdf.Information.Title);
                }

                // Both outputs are deleted before the finally removes the overridden storage root.
                File.Delete(single);
                File.Delete(merged);
            }
            finally
            {
                IO.CleanupStorageRootForTest();
            }
        }
    }
}
