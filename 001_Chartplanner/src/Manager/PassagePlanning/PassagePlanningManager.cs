/*
 * Builds one row model for each route waypoint, pairing it with the leg that ends at it, and
 * passes the list to a PDF or an Excel exporter. Each export rebuilds the rows, so it reflects the
 * route as it is at that moment. The PDF path adds the IMO number and ship name from the current
 * license plus a caller-given voyage number. The Excel path maps each row through a fixed list of
 * header and value columns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Chartplanner.Helper;
using Chartplanner.Helper.Utils.Excel;
using Chartplanner.License;
using Chartplanner.Model;

namespace Chartplanner.Manager.PassagePlanning
{
	internal class PassagePlanningManager
	{
		private readonly IRoute _route;

		public PassagePlanningManager(IRoute route)
		{
			_route = route;
		}

		/// <summary>
		/// Each call creates new row objects, and each of them subscribes to the waypoint's and
		/// leg's change events.
		/// </summary>
		public ICollection<PassagePlanningWaypoint> GetPassagePlanningWaypoints()
		{
			var passagePlanningWaypoints = new List<PassagePlanningWaypoint>();

			foreach (var waypoint in _route.Waypoints)
			{
				// SingleOrDefault gives a null leg for a waypoint that no leg ends at, and throws
				// if two legs end at the same waypoint.
				var leg = _route.Legs.SingleOrDefault(x => x.To == waypoint);
				var passagePlanningWaypoint = new PassagePlanningWaypoint(_route, waypoint, leg);
				passagePlanningWaypoints.Add(passagePlanningWaypoint);
			}

			return passagePlanningWaypoints;
		}

		public void ExportToPdf(string exportFilePath, string voyageNumber)
		{
			var license = LicenseFactory.Manager.CurrentLicense;

			var passagePlanning = GetPassagePlanningWaypoints();

			var exportModel = new PassagePlanningExportModel(_route, license.Imo, license.ShipName, voyageNumber, passagePlanning);

			var pdfExporter = new PdfExporter();
			pdfExporter.Export(exportFilePath, exportModel);
		}

		public void ExportToExcel(string exportFilePath)
		{
			var waypoints = GetPassagePlanningWaypoints();
			// Columns appear in the sheet in this order. Leg-based selectors return null for rows
			// that have no leg.
			var columnDefinitions = new List<ExcelColumn<PassagePlanningWaypoint>>
			{
				GetColumn("Id", wp => wp.Id),
				GetColumn("Name", wp => wp.Name),
				GetColumn("Latitude", wp => wp.Latitude),
				GetColumn("Longitude", wp => wp.Longitude),
				GetColumn("Turn Radius (NM)", wp => wp.TurnRadius),
				GetColumn("Leg Type", wp => wp.LegType?.ToString()),
				GetColumn("Course", wp => RoundDouble(wp.Course)),
				GetColumn("Distance", wp => RoundDouble(wp.Distance)),
				GetColumn("Accumulated Distance", wp => RoundDouble(wp.AccumulatedDistance)),
				GetColumn("Distance Left", wp => RoundDouble(wp.DistanceLeft)),
				GetColumn("Duration", wp => wp.Duration),
				GetColumn("Portside XTD (NM)", wp => wp.PortsideXtd),
				GetColumn("Starboard XTD (NM)", wp => wp.StarboardXtd),
				GetColumn("Safety Contour", wp => wp.SafetyContour),
				GetColumn("Draught Forward", wp => wp.DraughtForward),
				GetColumn("Draught Aft", wp => wp.DraughtAft),
				GetColumn("Static Ukc", wp => wp.StaticUkc),
				GetColumn("Dynamic Ukc", wp => wp.DynamicUkc),
				GetColumn("Mast Head", wp => wp.MastHead)
			};

			ExcelCreator.CreateExcelFile(exportFilePath, columnDefinitions, waypoints.ToList());
		}

		private static ExcelColumn<PassagePlanningWaypoint> GetColumn(string header, System.Func<PassagePlanningWaypoint, object> valueSelector)
		{
			return new ExcelColumn<PassagePlanningWaypoint>(header, valueSelector);
		}

		/// <summary>
		/// Rounds to two decimals, so 12.3456 becomes 12.35. Null passes through, so rows without a
		/// leg still have no course or distance.
		/// </summary>
		private static double? RoundDouble(double? value)
		{
			return value == null ? null : (double?)System.Math.Round(value.Value, 2);
		}
	}
}
