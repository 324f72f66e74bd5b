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
    /// Import-only reader for the route sheet a JRC ECDIS exports as comma-separated values. Text
    /// from "//" to the end of a line is a comment; each other line is one waypoint:
    /// number, latitude (degrees, minutes, N/S), longitude (degrees, minutes, E/W), port and
    /// starboard cross-track limits, arrival radius, speed, sailing (RL/GC), rate of turn, turn
    /// radius, time zone (hours, minutes) and name. Speed, sailing and the limits belong to the
    /// leg that leaves the waypoint.
    /// </summary>
    class JRC : IRouteProvider
    {
        private const string Header = "ROUTE SHEET exported by JRC";

        public bool CheckFile(string fileName)
        {
            using (var sr = new StreamReader(fileName, Encoding.Default))
            {
                var firstLine = sr.ReadLine();
                return firstLine != null && firstLine.TrimStart().StartsWith("//") && firstLine.Contains(Header);
            }
        }

        public IRoute Import(string fileName)
        {
            var route = Route.Create();
            var xtds = new List<(decimal? Port, decimal? Starboard)>();

            foreach (var rawLine in File.ReadAllLines(fileName, Encoding.Default))
            {
                var comment = rawLine.IndexOf("//", StringComparison.Ordinal);
                var line = (comment >= 0 ? rawLine.Substring(0, comment) : rawLine).Trim();
                if (line.Trim(',').Length == 0)
                {
                    continue;
                }

                var fields = line.Split(',').Select(f => f.Trim()).ToArray();
                if (fields.Length < 7)
                {
                    throw new FormatException($"Invalid JRC route line: '{rawLine}'");
                }

                var latitude = ParseCoordinate(fields[1], fields[2], fields[3], "S");
                var longitude = ParseCoordinate(fields[4], fields[5], fields[6], "W");
                var speed = ParseNumber(fields, 10) ?? VesselSettingsManager.GetSetting<int>(v => v.DefaultSpeed);
                var legType = Field(fields, 11).Equals("GC", StringComparison.OrdinalIgnoreCase) ? LegType.GreatCircle : LegType.RhumbLine;

                var waypoint = new Waypoint(new Point(longitude, latitude), legType, (double)speed);
                if (int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
                {
                    waypoint.Id = id;
                }

                var turnRadius = ParseNumber(fields, 13);
                if (turnRadius.HasValue)
                {
                    waypoint.TurnRadius = turnRadius.Value;
                }

                var name = Field(fields, 16);
                if (name.Length > 0)
                {
                    waypoint.Name = name;
                }

                route.Waypoints.Add(waypoint);
                xtds.Add((ParseNumber(fields, 7), ParseNumber(fields, 8)));
            }

            // Leg i leaves waypoint i, so it takes that waypoint's cross-track limits.
            for (var i = 0; i < route.Legs.Count && i < xtds.Count; i++)
            {
                if (xtds[i].Port.HasValue)
                {
                    route.Legs[i].PortsideXtd = xtds[i].Port.Value;
                }

                if (xtds[i].Starboard.HasValue)
                {
                    route.Legs[i].StarboardXtd = xtds[i].Starboard.Value;
                }
            }

            return route;
        }

        public void Export(IRoute route, string fileName)
        {
            throw new NotSupportedException("Exporting to a JRC route file is not supported.");
        }

        /// <summary>
        /// Degrees and decimal minutes with a hemisphere letter; "35", "39.000", "N" gives 35.65.
        /// </summary>
        private static double ParseCoordinate(string degrees, string minutes, string hemisphere, string negative)
        {
            var value = double.Parse(degrees, CultureInfo.InvariantCulture) + double.Parse(minutes, CultureInfo.InvariantCulture) / 60.0;
            return hemisphere.Equals(negative, StringComparison.OrdinalIgnoreCase) ? -value : value;
        }

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : string.Empty;
        }

        private static decimal? ParseNumber(string[] fields, int index)
        {
            return decimal.TryParse(Field(fields, index), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (decimal?)null;
        }
    }
}
