/*
 * Builds a passage-plan PDF from an export model and writes it to disk. Export creates one
 * document, adds a portrait summary page, then a landscape waypoint navigation table and a
 * landscape waypoint safety table, and only then generates the file. The page-building helpers
 * share nothing but the document and the model passed in, so the order of their calls alone sets
 * the page order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalmefen.PdfUtils.PdfCreation;
using Dalmefen.PdfUtils.PdfCreation.Styles;
using Dalmefen.PdfUtils.PdfCreation.Tables;

namespace Chartplanner.Manager.PassagePlanning
{
    internal class PdfExporter
    {
        /// <summary>
        /// Overwrites or creates the file at exportFilePath (the export menu opens it afterwards).
        /// </summary>
        public void Export(string exportFilePath, PassagePlanningExportModel model)
        {
            var document = new PdfDocument();

            // The order of these three calls is the page order in the finished PDF.
            AddHeaderPage(model, document);
            AddWaypointTablePage(model, document);
            AddWaypointSafetyTablePage(model, document);

            // Nothing is written until every page has been added, so an exception in any helper
            // leaves no new file behind.
            document.GeneratePdf(exportFilePath);
        }

        private static void AddHeaderPage(PassagePlanningExportModel model, PdfDocument document)
        {
            var page = document.Page();

            // With no IMO the heading is the ship name alone; with Imo "1234567" and ShipName
            // "Aurora" it reads "1234567 - Aurora".
            var shipName = model.Imo == null ? model.ShipName : $"{model.Imo} - {model.ShipName}";

            page.TextGroup()
                .Item($"{shipName}", TextStyle.Heading2, Alignment.Center)
                .Item($"{DateTime.Now:yyyy-MM-dd HH:mm}", TextStyle.Small, Alignment.Center)
                .Item($"Voyage number: {model.VoyageNumber}", TextStyle.Small, Alignment.Center);

            var table = page.Table();
            // The 100-wide first column holds the row labels, and the four relative columns split
            // the remaining width equally.
            table.AddConstantColumn(100)
                .AddRelativeColumn(1)
                .AddRelativeColumn(1)
                .AddRelativeColumn(1)
                .AddRelativeColumn(1);

            table.Row()
                .HeaderCell("")
                .HeaderCell("Waypoint")
                .HeaderCell("Latitude")
                .HeaderCell("Longitude")
                .HeaderCell("Date & Time");

            // First() and Last() throw InvalidOperationException on an empty waypoint list, so at
            // least one waypoint is required; with exactly one, the From and To rows show the same
            // point.
            table.Row()
                .HeaderCell("From")
                .Cell(model.Waypoints.First().Name)
                .Cell(model.Waypoints.First().Latitude)
                .Cell(model.Waypoints.First().Longitude)
                .Cell(model.Etd.ToString("yyyy-MM-dd HH:mm"));

            table.Row()
                .HeaderCell("To")
                .Cell(model.Waypoints.Last().Name)
                .Cell(model.Waypoints.Last().Latitude)
                .Cell(model.Waypoints.Last().Longitude)
                .Cell(model.Eta.ToString("yyyy-MM-dd HH:mm"));

            // The value spans the four data columns, and 0.0 rounds to one decimal, so 123.456 is
            // shown as "123.5 NM".
            table.Row()
                .HeaderCell("Total distance")
                .Cell($"{model.TotalDistance:0.0} NM", cell => cell.ColumnSpan = 4);

            AddApprovedByTable(page, "Prepared by");
            AddApprovedByTable(page, "Approved by");

        }

        /// <summary>
        /// Adds a two-row sign-off block to the given page. The label cell spans both rows and the
        /// second row stays blank for a name and date to be filled in by hand.
        /// </summary>
        private static void AddApprovedByTable(Page page, string text)
        {
            var table = page.Table();
            table.AddConstantColumn(100)
                .AddRelativeColumn(1)
                .AddRelativeColumn(1);

            table.Row()
                .HeaderCell(text, cell => cell.RowSpan = 2)
                .HeaderCell("Name")
                .HeaderCell("Date");

            // Only two cells are needed here because the row-spanning label already occupies the
            // first column.
            table.Row()
                .Cell("")
                .Cell("");

        }

        private static void AddWaypointTablePage(PassagePlanningExportModel model, PdfDocument document)
        {
            // Landscape orientation gives the twelve columns room to fit across the page.
            var page = document.Page().Orientation(PageOrientation.Landscape);

            // Optional values use ?. and so become null cell text when absent; Course and Distance
            // are rounded to two decimals, so 87.456 shows as "87.46". Columns without an explicit
            // width take whatever default AutoTable applies.
            var table = new AutoTable<PassagePlanningWaypoint>(model.Waypoints.ToList())
            {
                Columns =
                    new List<Column<PassagePlanningWaypoint>>
                    {
                        new Column<PassagePlanningWaypoint>("Id", w => w.Id.ToString(), width: 40),
                        new Column<PassagePlanningWaypoint>("Name", w => w.Name, width: 80),
                        new Column<PassagePlanningWaypoint>("Latitude", w => w.Latitude, width: 80),
                        new Column<PassagePlanningWaypoint>("Longitude", w => w.Longitude, width: 80),
                        new Column<PassagePlanningWaypoint>("Turn Radius", w => w.TurnRadius.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Leg Type", w => w.LegType?.ToString()),
                        new Column<PassagePlanningWaypoint>("Course", w => w.Course?.ToString("0.00"), width: 60),
                        new Column<PassagePlanningWaypoint>("Distance", w => w.Distance?.ToString("0.00"), width: 60),
                        new Column<PassagePlanningWaypoint>("Accumulated Distance", w => w.AccumulatedDistance.ToString("0.00")),
                        new Column<PassagePlanningWaypoint>("Distance Left", w => w.DistanceLeft.ToString("0.00")),
                        new Column<PassagePlanningWaypoint>("Duration", w => w.Duration, width: 60),
                        new Column<PassagePlanningWaypoint>("Speed", w => w.Speed.ToString(), width: 60)
                    }
            };
            page.Table(table);
        }

        private static void AddWaypointSafetyTablePage(PassagePlanningExportModel model, PdfDocument document)
        {
            // Also landscape, since this table has twelve columns as well.
            var page = document.Page().Orientation(PageOrientation.Landscape);

            // Repeats the Id and Name columns so each row can be matched to the same waypoint on
            // the previous page; the remaining safety values are printed with default ToString
            // formatting.
            var table = new AutoTable<PassagePlanningWaypoint>(model.Waypoints.ToList())
            {
                Columns =
                    new List<Column<PassagePlanningWaypoint>>
                    {
                        new Column<PassagePlanningWaypoint>("Id", w => w.Id.ToString(), width: 40),
                        new Column<PassagePlanningWaypoint>("Name", w => w.Name, width: 80),
                        new Column<PassagePlanningWaypoint>("Portside XTD", w => w.PortsideXtd?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Starboard XTD", w => w.StarboardXtd?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Safety Contour", w => w.SafetyContour?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Draught Forward", w => w.DraughtForward?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Draught Aft", w => w.DraughtAft?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Static Ukc", w => w.StaticUkc?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Dynamic Ukc", w => w.DynamicUkc?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Mast Head", w => w.MastHead?.ToString(), width: 60),
                        new Column<PassagePlanningWaypoint>("Reporting Info", w => w.LegReport),
                        new Column<PassagePlanningWaypoint>("Remarks", w => w.LegNote2)
                    }
            };
            page.Table(table);
        }
    }
}
