/*
 * Exports a two-waypoint route through PassagePlanningManager to an Excel workbook and to a PDF,
 * then reads each file back to find a header plus one row, or one mention, per waypoint. Every
 * test runs unlicensed in its own storage root, and Dispose removes that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Chartplanner.License;
using Chartplanner.Manager.PassagePlanning;
using Chartplanner.Model;
using Chartplanner.Storage;
using Dalmefen.PdfUtils;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Chartplanner.Tests
{
    /// <summary>
    /// The passage-planning tab's exports (PassagePlanningManager, as its menu calls it): one row
    /// per waypoint of the route.
    /// </summary>
    public class PassagePlanTests : IDisposable
    {
        private readonly IRoute _route;

        public PassagePlanTests()
        {
            IO.OverrideStorageRootForTest();
            LicenseFactory.Manager.RevertToUnlicensed();
            _route = SampleRoute();
        }

        private static IRoute SampleRoute()
        {
            var route = Route.Create();
            route.Waypoints.Add(new Waypoint(new Point(4.25, 52.5), LegType.GreatCircle, 12) { Name = "Hook of Holland" });
            route.Waypoints.Add(new Waypoint(new Point(1.5, 51.125), LegType.RhumbLine, 12) { Name = "Dover Strait" });
            return route;
        }

        public void Dispose()
        {
            IO.CleanupStorageRootForTest();
        }

        [Fact]
        public void ExcelFileHoldsAHeaderAndOneRowPerWaypoint()
        {
            var file = Path.Combine(IO.StorageRootPath, "plan.xlsx");

            new PassagePlanningManager(_route).ExportToExcel(file);

            using (var stream = File.OpenRead(file))
            {
                var sheet = new XSSFWorkbook(stream).GetSheet("Passage Planning");
                // Rows and cells are zero-based: row 0 is the header and column 1 holds the
                // waypoint names.
                Assert.Equal("Name", sheet.GetRow(0).GetCell(1).StringCellValue);
                Assert.Equal(new[] { "Hook of Holland", "Dover Strait" }, new[] { 1, 2 }.Select(r => sheet.GetRow(r).GetCell(1).StringCellValue));
                // Two waypoints fill rows 1 and 2, so a row 3 would mean extra output.
                Assert.Null(sheet.GetRow(3));
            }
        }

        [Fact]
        public void PdfFileHoldsTheVoyageAndTheWaypoints()
        {
            var file = Path.Combine(IO.StorageRootPath, "plan.pdf");

            new PassagePlanningManager(_route).ExportToPdf(file, "V-042");

            // The whole text of the PDF is extracted, so each check only needs its string to occur
            // somewhere in it.
            var text = new PdfTextReader().GetAllText(file);
            Assert.Contains("Voyage number: V-042", text);
            Assert.Contains("Hook of Holland", text);
            Assert.Contains("Dover Strait", text);
        }
    }
}
