/*
 * Reads and writes a line-based, UTF-16 encoded "Name: value" route text format. CheckFile
 * recognises it by its first line. Import walks the lines and builds waypoints from the WAYPOINT,
 * Latitude, Longitude and Leg type keys, ignoring every other key. Export writes a route header,
 * then one block per waypoint with cumulative time-to-go and ETA based on a fixed speed. It
 * finishes with vessel, port and voyage sections and a per-waypoint passage-plan block, most of
 * which hold fixed placeholder values.
 */
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;

namespace Chartplanner.Manager.RouteImportExport
{
    class MarisECDISv4 : IRouteProvider
    {
        /// <summary>
        /// Reads the file as UTF-16, the same encoding Export writes, and accepts it only if the
        /// first line starts with the header text Export writes.
        /// </summary>
        public bool CheckFile(string fileName)
        {
            using StreamReader sr = new StreamReader(fileName, Encoding.Unicode);
            string str = sr.ReadLine();
            return !string.IsNullOrWhiteSpace(str) && str.StartsWith("Chart system route file: ");
        }

        public IRoute Import(string fileName)
        {
            IRoute route = Route.Create();

            using StreamReader sr = new StreamReader(fileName, Encoding.Unicode);
            Waypoint wayPoint = null;

            string line;
            // Each line is split only at its first ": ", so a value that itself contains ": "
            // stays whole; lines without that separator, such as blank lines or "Name:" with
            // nothing after it, are skipped.
            string[] split = { ": " };
            while ((line = sr.ReadLine()) != null)
            {
                string[] parts = line.Split(split, 2, StringSplitOptions.None);
                if (parts.Length != 2)
                {
                    continue;
                }
                string name = parts[0], value = parts[1];
                switch (name)
                {
                    case "WAYPOINT":
                        // Each WAYPOINT key opens a new waypoint at the origin, using the default
                        // speed from the vessel settings; the Latitude, Longitude and Leg type
                        // keys that follow then modify that current waypoint.
                        wayPoint = new Waypoint(new Point(), LegType.RhumbLine, VesselSettingsManager.GetSetting(v => v.DefaultSpeed));
                        route.Waypoints.Add(wayPoint);
                        break;
                    case "Latitude":
                        // Latitude is held in Y and longitude in X, so each key replaces one
                        // coordinate and keeps the other from the point built so far.
                        wayPoint.Position = new Point(wayPoint.Position.X, double.Parse(value, CultureInfo.InvariantCulture));
                        break;
                    case "Longitude":
                        wayPoint.Position = new Point(double.Parse(value, CultureInfo.InvariantCulture), wayPoint.Position.Y);
                        break;
                    case "Leg type":
                        // The route header also carries a "Leg type" line before any WAYPOINT,
                        // which this guard skips.
                        if (wayPoint == null)
                        {
                            break;
                        }
                        // Only "1" and "2" are mapped; any other value keeps the RhumbLine type
                        // given when the waypoint was created.
                        switch (value)
                        {
                            case "1":
                                wayPoint.LegType = LegType.RhumbLine;
                                break;
                            case "2":
                                wayPoint.LegType = LegType.GreatCircle;
                                break;
                        }
                        break;
                }
            }

            return route;
        }

        public void Export(IRoute route, string fileName)
        {
            using StreamWriter sw = new StreamWriter(fileName, false, Encoding.Unicode);
            sw.Write("Chart system route file: ");
            sw.WriteLine(Path.GetFileName(fileName));
            sw.WriteLine("ROUTE HEADER INFORMATION:");

            var now = DateTime.UtcNow;
            // Every waypoint is written with this fixed speed of 10, which also drives the TTG and
            // ETA values below; the circle size fills the Circles line.
            const double sog = 10, circleSize = 0.1;
            sw.Write("Route name: "); sw.WriteLine(Path.GetFileNameWithoutExtension(fileName));
            // With the invariant culture, "d" gives month/day/year and "T" gives 24-hour
            // hours:minutes:seconds.
            sw.Write("Route date: "); sw.WriteLine(now.ToString("d", CultureInfo.InvariantCulture));
            sw.Write("Route time: "); sw.Write(now.ToString("T", CultureInfo.InvariantCulture)); sw.WriteLine("(+00)");
            sw.WriteLine("Is selected: 1");
            sw.WriteLine("Is active: 1");
            sw.Write("SOG default: "); sw.WriteLine(sog.ToString("e", CultureInfo.InvariantCulture));
            sw.WriteLine("Leg type: 1");
            sw.WriteLine("Draw turn radius: 0");
            sw.WriteLine("Lock flag: 0");
            sw.WriteLine("Draw range / bearing flag: 0;N/A");
            sw.Write("Route lenth: "); sw.WriteLine(route.TotalDistance.ToString("e", CultureInfo.InvariantCulture));
            var waypoints = route.Waypoints;
            var wayPointsCount = waypoints.Count - 1;
            sw.Write("Number of waypoints: "); sw.WriteLine(wayPointsCount);
            sw.WriteLine();
            byte numberOfDigits = 1;
            // numberOfDigits is the number of digits used to zero-pad waypoint names; with a count of 150 it
            // is 3, so the names run W000, W001 and so on.
            for (int p = 10; p < wayPointsCount; p *= 10) numberOfDigits++;
            string pattern = "0000000000".Substring(0, numberOfDigits);
            double dist = 0.0;
            // n only counts the remaining iterations while i, incremented at the end of the body,
            // is the waypoint index from 0 upward.
            for (int i = 0, n = waypoints.Count; n > 0; n--)
            {
                sw.Write("WAYPOINT: "); sw.WriteLine(i);
                sw.Write("Name: W"); sw.WriteLine(i.ToString(pattern));
                sw.WriteLine("Type: 0");
                sw.WriteLine("Activate: 0");
                var wp = waypoints[i];
                sw.Write("Latitude: "); sw.WriteLine(wp.Position.Y.ToString("e", CultureInfo.InvariantCulture));
                sw.Write("Longitude: "); sw.WriteLine(wp.Position.X.ToString("e", CultureInfo.InvariantCulture));
                sw.WriteLine("Reserve: 1.000000e+000");
                sw.WriteLine("Turn radius: 5.000000e-001");
                sw.WriteLine("Range to: 0.0");
                sw.WriteLine("Bearing to: 0.0");
                sw.WriteLine("Range away: 0.0");
                sw.WriteLine("Bearing away: 0.0");
                sw.Write("SOG: "); sw.WriteLine(sog.ToString("e", CultureInfo.InvariantCulture));
                // The distance of the leg ending at waypoint i is added, so Legs must hold an
                // entry at i - 1 for each later waypoint. With legs of 12 and 8 NM at speed 10,
                // waypoint 1 gets a TTG of 1.2 h and waypoint 2 gets 2.0 h.
                if (i > 0)
                {
                    dist += route.Legs[i - 1].Distance;
                }

                var ttg = dist / sog;
                sw.Write("TTG: "); sw.WriteLine(ttg.ToString("e", CultureInfo.InvariantCulture));
                // The first waypoint is the departure point and has no ETA; later ones add their
                // TTG hours to the export time.
                sw.Write("ETA: "); sw.WriteLine(i == 0 ? "N/A" : now.AddHours(ttg).ToString("MM/dd HH:mm:ss(+00)", CultureInfo.InvariantCulture));
                sw.WriteLine("Lock flag: 0");
                sw.WriteLine("Name display flag: 1");
                sw.WriteLine("Description display flag: 1");
                sw.WriteLine("Pilot WP sign: 0");
                // Only the first value differs between the first waypoint and the rest; the
                // remaining four values are the same for every waypoint.
                sw.Write("Circles: "); sw.Write(i == 0 ? "0.000000e+000" : "1.909859e+001"); sw.WriteLine(" 0.000000e+000 " + circleSize.ToString("e", CultureInfo.InvariantCulture) + " 0.000000e+000 " + circleSize.ToString("e", CultureInfo.InvariantCulture));
                sw.Write("Leg type: "); sw.WriteLine(wp.LegType == LegType.RhumbLine ? '1' : '2');
                sw.WriteLine();
                i++;
            }

            // Everything after the waypoint blocks is written as fixed text with zeroed or empty
            // fields; Import reads none of these keys.
            sw.WriteLine
(
@"
VESSEL INFORMATION:
Name:
Owner:
Average Sea Speed: 0.000000e+000
Daily consumption, HFO: 0.000000e+000
HFO price: 0.000000e+000
Daily consumption.GO: 0.000000e+000
DFO price: 0.000000e+000
Comments:

End comments
Pilot card:

DEPATURE PORT:
Time zone:0.000000e+000
Port name:
Pilot STN: 0.000000 0.000000
Name of berth:
VHF channel Port Control: 0
VHF channel Pilots: 0
Pre-departure notice to:
VHF channel: 0
VTS VHF: 0
Tug VHF: 0
Draught restrictions: 0.0
Air Draught restrictions: 0.0
Other restrictions:
Notes:

End notes
Tide:

End tide

ARRIVAL PORT:
Time zone:0.000000e+000
Port name:
Pilot STN: 0.000000 0.000000
Name of berth:
VHF channel Port Control: 0
VHF channel Pilots: 0
Pre-arrival notice to:
VHF channel: 0
VTS VHF: 0
Tug VHF: 0
Draught restrictions: 0.0
Air Draught restrictions: 0.0
Other restrictions:
Notes:

End notes
Tide:

End tide

VOYAGE INFORMATION:
Voyage no: Unknown
Deprature date and time: 01/01/1970 01:00:00
Departure draught FWD: 0.000000e+000
Departure draught AFT: 0.000000e+000
Departure air draught: 0.000000e+000
Arrival draught FWD: 0.000000e+000
Arrival draught AFT: 0.000000e+000
Arrival air draught: 0.000000e+000
Notice to Mariners No: ||
Dated: 01/01/1970,01/01/1970,01/01/1970
General description of the route:
<squat_calc/>

End general description of the route
Relevant Navigational Warnings, Weather forecasts, etc:

End relevant navigational warnings, weather forecasts, etc
Publications to be used for the voyage:

End publications to be used for the voyage
Reportings during passage:

End reportings during passage
");

            // Writes one passage-plan block per waypoint, numbered from 0 like the WAYPOINT
            // blocks, with the same fixed contents for each.
            for (int i = 0, n = waypoints.Count; n > 0; n--)
            {
                sw.Write("WP: "); sw.Write(i);
                sw.WriteLine(
@"
Stop for minutes: 0,0
Under keel clearance: 0.000000e+000
Ref.point:
TTG calc: 1
Passing time: 01/01/1970 01:00:00
Max pos. fix: 0
Engine status: 0
Nav.watch level: 0,0
BA Charts:
N/A
End ba charts
Other charts:
N/A
End other charts
Comments:

End comments
Optional tidal info:

End optional tidal info");
                i++;
            }
        }
    }
}
