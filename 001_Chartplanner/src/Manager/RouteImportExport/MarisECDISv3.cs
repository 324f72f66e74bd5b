/*
 * Reads and writes a keyed text route format where each line is "Key: value" and a "WAYPOINT" line
 * opens a new waypoint that the lines after it fill in. Import keeps only the waypoints, their
 * positions and their leg types; export writes a fixed header and one block per waypoint, with
 * times to go and ETAs computed from the route's leg distances at a fixed speed of 10. Both
 * directions use the system default encoding.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Manager.RouteImportExport
{
    class MarisECDISv3 : IRouteProvider
    {
        /// <summary>
        /// Recognition tests only the start of the first line; blank or empty files are rejected.
        /// </summary>
        public bool CheckFile(string fileName)
        {
            using (var sr = new StreamReader(fileName, Encoding.Default))
            {
                var firstLine = sr.ReadLine();
                return !string.IsNullOrWhiteSpace(firstLine)
                    && firstLine.StartsWith("Chart system route file: ");
            }
        }

        public Model.IRoute Import(string fileName)
        {
            var route = Model.Route.Create();

            using (var sr = new StreamReader(fileName, Encoding.Default))
            {
                Model.Waypoint waypoint = null;
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    // A split limit of 2 keeps any further ": " inside the value; lines without
                    // the separator, such as blank lines and "ROUTE HEADER INFORMATION:", are
                    // ignored.
                    var items = line.Split(new[] { ": " }, 2, StringSplitOptions.None);
                    if (items.Length == 2)
                    {
                        var key = items[0];
                        var value = items[1];
                        // Keys are matched case-sensitively, and any key not listed, including
                        // most header fields, is ignored.
                        switch (key)
                        {
                            case "WAYPOINT":
                                // Each waypoint starts at (0, 0) as a rhumb line at the default
                                // vessel speed; Latitude and Longitude lines then replace one
                                // coordinate each on the most recently opened waypoint.
                                waypoint = new Model.Waypoint(new Point(0, 0), Model.LegType.RhumbLine, VesselSettingsManager.GetSetting<int>(v => v.DefaultSpeed));
                                route.Waypoints.Add(waypoint);
                                break;
                            case "Latitude":
                                waypoint.Position = new Point(waypoint.Position.X, double.Parse(value, CultureInfo.InvariantCulture));
                                break;
                            case "Longitude":
                                waypoint.Position = new Point(double.Parse(value, CultureInfo.InvariantCulture), waypoint.Position.Y);
                                break;
                            case "Leg type":
                                // The header carries its own "Leg type" line before any WAYPOINT,
                                // which this null check skips; values other than 1 and 2 keep the
                                // rhumb-line default.
                                if (waypoint != null)
                                {
                                    switch (value)
                                    {
                                        case "1":
                                            waypoint.LegType = Model.LegType.RhumbLine;
                                            break;
                                        case "2":
                                            waypoint.LegType = Model.LegType.GreatCircle;
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            return route;
        }

        public void Export(Model.IRoute route, string fileName)
        {
            using (var sw = new StreamWriter(fileName, false, Encoding.Default))
            {
                // This first line is the marker that CheckFile looks for.
                sw.Write("Chart system route file: ");
                sw.WriteLine(Path.GetFileName(fileName));

                sw.WriteLine("ROUTE HEADER INFORMATION:");
                // One UTC time stamp serves both for the header date and time and as the start of
                // every ETA.
                DateTime dt = DateTime.UtcNow;
                sw.Write("Route name: ");
                sw.WriteLine(Path.GetFileNameWithoutExtension(fileName));
                sw.Write("Route date: ");
                sw.WriteLine(dt.ToString("d", CultureInfo.InvariantCulture));
                sw.Write("Route time: ");
                sw.Write(dt.ToString("T", CultureInfo.InvariantCulture));
                sw.WriteLine("(+00)");
                sw.WriteLine("Is selected: 1");
                sw.WriteLine("Is active: 1");
                sw.Write("SOG default: ");
                // The "e" format gives six decimals and a three-digit exponent, as in
                // 1.000000e+001.
                sw.WriteLine((10.0).ToString("e", CultureInfo.InvariantCulture));
                sw.WriteLine("Leg type: 1");
                sw.WriteLine("Draw turn radius: 0");
                sw.WriteLine("Lock flag: 0");
                sw.WriteLine("Draw range / bearing flag: 0;N/A");
                sw.Write("Route lenth: ");
                sw.WriteLine(route.TotalDistance.ToString("e", CultureInfo.InvariantCulture));

                var waypoints = route.Waypoints;
                // wpCount is the waypoint count minus one, the highest zero-based index; it is the
                // value written after "Number of waypoints" and sets the padding of waypoint
                // names.
                var wpCount = waypoints.Count - 1;
                sw.Write("Number of waypoints: ");
                sw.WriteLine(wpCount.ToString());

                sw.WriteLine();

                // Example: 12 waypoints give wpCount 11; 10 < 11 adds one digit and 100 does not,
                // so names run from W00 to W11.
                int numberOfDigits = 1;
                for (int number = 10; number < wpCount; number *= 10) numberOfDigits++;
                var pattern = "0000000000".Substring(0, numberOfDigits);

                double prevWaypointsDistance = 0;

                // l counts down from the waypoint count, so the body runs once per waypoint with i
                // from 0; an empty route writes only the header.
                for (int i = 0, l = waypoints.Count; l > 0; i++, l--)
                {
                    sw.Write("WAYPOINT: ");
                    sw.WriteLine(i.ToString());
                    sw.Write("Name: W");
                    sw.WriteLine(i.ToString(pattern));
                    sw.WriteLine("Type: 0");
                    sw.WriteLine("Activate: 0");
                    var waypoint = waypoints[i];
                    sw.Write("Latitude: ");
                    sw.WriteLine(waypoint.Position.Y.ToString("e", CultureInfo.InvariantCulture));
                    sw.Write("Longitude: ");
                    sw.WriteLine(waypoint.Position.X.ToString("e", CultureInfo.InvariantCulture));
                    sw.WriteLine("Reserve: 1.000000e+000");
                    sw.WriteLine("Turn radius: 5.000000e-001");
                    sw.WriteLine("Range to: 0.0");
                    sw.WriteLine("Bearing to: 0.0");
                    sw.WriteLine("Range away: 0.0");
                    sw.WriteLine("Bearing away: 0.0");
                    sw.Write("SOG: ");
                    sw.WriteLine((10.0).ToString("e", CultureInfo.InvariantCulture));

                    // The distance is cumulative: the leg ending at waypoint i is added, so
                    // waypoint 0 has 0 and each later waypoint the sum of all legs up to it.
                    if (i > 0)
                    {
                        prevWaypointsDistance += route.Legs[i - 1].Distance;
                    }

                    // Time to go is the cumulative distance divided by the SOG of 10 written
                    // above; legs of 5 and 15 give 0, 0.5 and 2.0 for three waypoints, and the
                    // last ETA is two hours after the time stamp.
                    double ttg = prevWaypointsDistance / 10.0;
                    sw.Write("TTG: ");
                    sw.WriteLine(ttg.ToString("e", CultureInfo.InvariantCulture));
                    sw.Write("ETA: ");
                    sw.WriteLine(i == 0 ? "N/A" : dt.AddHours(ttg).ToString("MM/dd HH:mm:ss(+00)", CultureInfo.InvariantCulture));
                    sw.WriteLine("Lock flag: 0");
                    sw.WriteLine("Name display flag: 1");
                    sw.WriteLine("Description display flag: 1");
                    sw.WriteLine("Pilot WP sign: 0");

                    sw.Write("Circles: ");
                    // The first waypoint gets a zero first circle value and every later waypoint
                    // the same fixed value.
                    sw.Write(i == 0 ? "0.000000e+000" : "1.909859e+001");
                    sw.WriteLine(" 0.000000e+000 1.000000e-001 0.000000e+000 1.000000e-001");
                    sw.Write("Leg type: ");
                    // Any leg type other than rhumb line is written as 2, which Import reads back
                    // as great circle.
                    sw.WriteLine((waypoint.LegType == Model.LegType.RhumbLine) ? '1' : '2');
                    sw.WriteLine();
                }
            }
        }
    }
}
