/*
 * Reads and writes routes as tab-separated text with a LAT/LON/NAME header, giving positions as
 * degrees, decimal minutes and a hemisphere letter. Import turns each data line into a rhumb-line
 * waypoint at the default vessel speed; export writes each waypoint back in the same layout,
 * rounding minutes to thousandths.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using Chartplanner.Model;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Manager.RouteImportExport
{
    class Furuno : IRouteProvider
    {
        /// <summary>
        /// A file is recognised only when its first line equals the header exactly; an empty file
        /// yields null and is rejected.
        /// </summary>
        public bool CheckFile(string fileName)
        {
            using (var sr = new StreamReader(fileName, Encoding.Default))
            {
                return sr.ReadLine() == "LAT\tLON\tNAME";
            }
        }

        public Model.IRoute Import(string fileName)
        {
            var route = Model.Route.Create();

            using (var sr = new StreamReader(fileName, Encoding.Default))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // The header line starts with "LAT" and is skipped; fields after the second,
                    // such as the name, are ignored.
                    if (!line.StartsWith("LAT"))
                    {
                        var fields = line.Split('\t');
                        var latitude = fields[0];
                        var longitude = fields[1];
                        // Point holds longitude as X and latitude as Y.
                        route.Waypoints.Add(new Model.Waypoint(new Point(Parse(longitude), Parse(latitude))
                            , Model.LegType.RhumbLine, VesselSettingsManager.GetSetting<int>(v => v.DefaultSpeed)));
                    }
                }
            }

            return route;
        }

        /// <summary>
        /// Example: "52 30.000 N" gives 52 + 30/60 = 52.5, and "004 15.000 W" gives -4.25. Minutes
        /// are parsed with the invariant culture, so a dot is the decimal separator.
        /// </summary>
        private double Parse(string s)
        {
            var items = s.Split(' ');
            var value = double.Parse(items[0]) + double.Parse(items[1], CultureInfo.InvariantCulture) / 60.0;
            if (items[2] == "S" || items[2] == "W")
            {
                value = -value;
            }
            return value;
        }

        public void Export(Model.IRoute route, string fileName)
        {
            using (var sw = new StreamWriter(fileName, false, Encoding.Default))
            {
                sw.WriteLine("LAT\tLON\tNAME");

                foreach (var waypoint in route.Waypoints)
                {
                    // Latitude is written with two degree digits and longitude with three; the
                    // name column is always written as "W".
                    sw.WriteLine(Convert(waypoint.Position.Y, "00", 'S', 'N', CultureInfo.InvariantCulture) + "\t" +
                                 Convert(waypoint.Position.X, "000", 'W', 'E', CultureInfo.InvariantCulture) + "\t" +
                                 "W");
                }
            }
        }

        /// <summary>
        /// Example: -4.25 with 'W' and 'E' gives hemisphere W; 4.25*60*1000 = 255000 thousandths of
        /// a minute, split into 255 minutes and 0 thousandths, then 4 degrees and 15 minutes, so
        /// "004 15.000 W". Rounding before the split lets 59.9996 minutes carry into the next
        /// degree instead of printing 60.
        /// </summary>
        private string Convert(double value, string degreesFormat, char neg, char pos, CultureInfo info)
        {
            var hemisphere = pos;
            if (value < 0)
            {
                value = -value;
                hemisphere = neg;
            }

            int thousandths;
            int m = Math.DivRem((int) Math.Round(value*60*1000, MidpointRounding.AwayFromZero), 1000, out thousandths);

            int deg = Math.DivRem(m, 60, out m);

            return deg.ToString(degreesFormat)
                   + " " + m.ToString("00") + info.NumberFormat.NumberDecimalSeparator + thousandths.ToString("000")
                   + " " + hemisphere;
        }
    }
}
