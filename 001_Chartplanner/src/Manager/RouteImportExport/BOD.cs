using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;

namespace Chartplanner.Manager.RouteImportExport
{
    /// <summary>
    /// Route as NMEA 0183 sentences: one WPL (waypoint location, "ddmm.mmmm,N,dddmm.mmmm,E,name")
    /// a waypoint, one BOD (bearing origin to destination) a leg, and RTE sentences listing the
    /// waypoints in order. Each sentence ends with "*" and the XOR checksum of the characters
    /// between "$" and "*". Import reads the WPL sentences in file order; the format carries no
    /// leg type or speed, so imported legs are rhumb lines at the default speed.
    /// </summary>
    class BOD : IRouteProvider
    {
        private const string Talker = "GP";
        private const int MaxSentenceLength = 79;

        public bool CheckFile(string fileName)
        {
            using (var sr = new StreamReader(fileName, Encoding.ASCII))
            {
                var firstLine = sr.ReadLine();
                return firstLine != null && firstLine.Length > 7 && firstLine[0] == '$' && firstLine[6] == ','
                       && new[] { "WPL", "BOD", "RTE" }.Contains(firstLine.Substring(3, 3));
            }
        }

        public IRoute Import(string fileName)
        {
            var route = Route.Create();
            foreach (var line in File.ReadAllLines(fileName, Encoding.ASCII).Select(l => l.Trim()))
            {
                if (line.Length < 7 || line[0] != '$' || line.Substring(3, 3) != "WPL")
                {
                    continue;
                }

                var fields = StripChecksum(line).Split(',');
                if (fields.Length < 6)
                {
                    throw new FormatException($"Invalid WPL sentence: '{line}'");
                }

                var latitude = ParseCoordinate(fields[1], 2, fields[2] == "S");
                var longitude = ParseCoordinate(fields[3], 3, fields[4] == "W");
                var waypoint = new Waypoint(new Point(longitude, latitude), LegType.RhumbLine, VesselSettingsManager.GetSetting<int>(v => v.DefaultSpeed));
                if (fields[5].Length > 0)
                {
                    waypoint.Name = fields[5];
                }

                route.Waypoints.Add(waypoint);
            }

            return route;
        }

        public void Export(IRoute route, string fileName)
        {
            var names = route.Waypoints.Select(w => Clean(w.Name)).ToList();
            var sentences = new List<string>();

            for (var i = 0; i < route.Waypoints.Count; i++)
            {
                var position = route.Waypoints[i].Position;
                sentences.Add($"WPL,{Convert(position.Y, 2, 'S', 'N')},{Convert(position.X, 3, 'W', 'E')},{names[i]}");
            }

            for (var i = 0; i < route.Legs.Count; i++)
            {
                sentences.Add($"BOD,{route.Legs[i].InitialCourse.ToString("000.0", CultureInfo.InvariantCulture)},T,,M,{names[i + 1]},{names[i]}");
            }

            // The waypoint list is split over as many RTE sentences as the sentence length allows.
            var groups = new List<List<string>>();
            foreach (var name in names)
            {
                if (groups.Count == 0 || ("RTE,99,99,c,1," + string.Join(",", groups[groups.Count - 1].Concat(new[] { name }))).Length > MaxSentenceLength - 4)
                {
                    groups.Add(new List<string>());
                }

                groups[groups.Count - 1].Add(name);
            }

            for (var i = 0; i < groups.Count; i++)
            {
                sentences.Add($"RTE,{groups.Count},{i + 1},c,1,{string.Join(",", groups[i])}");
            }

            File.WriteAllLines(fileName, sentences.Select(s => "$" + Talker + s + "*" + Checksum(Talker + s)), Encoding.ASCII);
        }

        /// <summary>
        /// "5130.5000" with two degree digits gives 51.508333; the hemisphere sets the sign.
        /// </summary>
        private static double ParseCoordinate(string value, int degreeDigits, bool negative)
        {
            var degrees = double.Parse(value.Substring(0, degreeDigits), CultureInfo.InvariantCulture)
                          + double.Parse(value.Substring(degreeDigits), CultureInfo.InvariantCulture) / 60.0;
            return negative ? -degrees : degrees;
        }

        private static string Convert(double value, int degreeDigits, char negative, char positive)
        {
            var hemisphere = value < 0 ? negative : positive;
            var tenThousandthsOfMinutes = (long)Math.Round(Math.Abs(value) * 60 * 10000, MidpointRounding.AwayFromZero);
            var degrees = tenThousandthsOfMinutes / (60 * 10000);
            var minutes = (tenThousandthsOfMinutes % (60 * 10000)) / 10000.0;
            return degrees.ToString(new string('0', degreeDigits), CultureInfo.InvariantCulture)
                   + minutes.ToString("00.0000", CultureInfo.InvariantCulture) + "," + hemisphere;
        }

        /// <summary>
        /// Characters that delimit NMEA fields or sentences cannot appear in a waypoint name.
        /// </summary>
        private static string Clean(string name)
        {
            return new string((name ?? string.Empty).Where(c => c >= ' ' && c <= '~' && c != ',' && c != '*' && c != '$' && c != '!').ToArray());
        }

        private static string StripChecksum(string sentence)
        {
            var star = sentence.IndexOf('*');
            return star >= 0 ? sentence.Substring(0, star) : sentence;
        }

        private static string Checksum(string body)
        {
            return body.Aggregate(0, (sum, c) => sum ^ c).ToString("X2");
        }
    }
}
