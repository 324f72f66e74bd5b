/*
 * Exports a route as tab-separated text: a header line, then one line per leg. Each line holds the
 * start and end positions, distance, cumulative distance, initial course and leg type. The
 * formatting matches the Excel XML exporter. It cannot recognise or import files.
 */
using Chartplanner.Model;
using System.IO;
using System.Text;
using System.Globalization;
using System;

namespace Chartplanner.Manager.RouteImportExport
{
    class TSV : IRouteProvider
    {
        public bool CheckFile(string fileName)
        {
            return false;
        }

        public IRoute Import(string fileName)
        {
            throw new NotSupportedException();
        }

        public void Export(IRoute route, string fileName)
        {
            // Written with Encoding.Default, so the bytes of the degree sign depend on that
            // encoding.
            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default))
            {
                sw.WriteLine("From\tTo\tDistance\tDTG\tCourse\tLeg Type");
                double sum = 0;
                // sum accumulates the distance to go, so for legs of 3.2 and 4.5 NM the DTG column
                // reads 3.2 NM and then 7.7 NM.
                foreach (var leg in route.Legs)
                {
                    sum += leg.Distance;
                    sw.WriteLine(Convert(leg.From.Position.Y, "00", 'S', 'N', CultureInfo.InvariantCulture) + "  " + Convert(leg.From.Position.X, "000", 'W', 'E', CultureInfo.InvariantCulture) +
                        "\t" +
                        Convert(leg.To.Position.Y, "00", 'S', 'N', CultureInfo.InvariantCulture) + "  " + Convert(leg.To.Position.X, "000", 'W', 'E', CultureInfo.InvariantCulture) +
                        "\t" +
                        leg.Distance.ToString("0.0") + " NM" +
                        "\t" +
                        sum.ToString("0.0") + " NM" +
                        "\t" +
                        leg.InitialCourse.ToString("0.0") + " °" +
                        "\t" +
                        ((byte)leg.From.LegType == 0 ? "RL" : "GC"));
                }
            }
        }

        /// <summary>
        /// Rounds to thousandths of a minute before splitting: -0.25 gives 15000, then 15 minutes
        /// and 0 thousandths, and with "000" it prints "000 15.000 W".
        /// </summary>
        private string Convert(double value, string degreesFormat, char neg, char pos, CultureInfo info)
        {
            char res = pos;
            if (value < 0)
            {
                value = -value;
                res = neg;
            }
            int min = (int)Math.Round(value * 60 * 1000, MidpointRounding.AwayFromZero);
            int deg = Math.DivRem(Math.DivRem(min, 1000, out int mil), 60, out min);
            return $"{deg.ToString(degreesFormat)} {min.ToString("00")}{info.NumberFormat.NumberDecimalSeparator}{mil.ToString("000")} {res.ToString()}";
        }
    }
}
