/*
 * Imports a route from a fixed-layout line file whose first line is "ATLAS/PS-Ev2.0". The ETD sits
 * on a fixed line as Unix seconds. Waypoints follow in blocks of 29 lines starting at a fixed
 * line, each holding latitude and longitude in radians. Every imported waypoint is a rhumb line at
 * the default speed from vessel settings, and export is refused.
 */
using Chartplanner.Manager.RouteImportExport;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;

namespace Chartplanner.Manager.FileManager.RouteFileManager
{
    class Nacos1100Ecdis : IRouteProvider
    {
        private const int ROUTE_NAME_INDEX = 2;
        private const int ROUTE_ETD_INDEX = 5;
        private const int FIRST_WAYPOINT_INDEX = 13;
        private const int WAYPOINT_DATA_LINES = 29;
        private const int WAYPOINT_LATITUDE_INDEX = 1;
        private const int WAYPOINT_LONGITUDE_INDEX = 2;
        private const int WAYPOINT_NAME_INDEX = 4;
        
        public bool CheckFile(string fileName)
        {
            var header = File.ReadAllLines(fileName).FirstOrDefault();
            // The header is trimmed so surrounding whitespace still matches. The null-conditional
            // makes an empty file return false.
            return header?.Trim() == "ATLAS/PS-Ev2.0";
        }

        public IRoute Import(string fileName)
        {
            var lines = File.ReadAllLines(fileName);
            ValidateFileFormat(lines);

            var route = CreateRoute(lines);

            // Only complete 29-line blocks are read. For example, 71 lines hold two blocks
            // starting at 13 and 42, and 80 lines still give two, because a third block starting
            // at 71 would need 100 lines.
            for (var i = FIRST_WAYPOINT_INDEX; lines.Length >= i + WAYPOINT_DATA_LINES; i += WAYPOINT_DATA_LINES)
            {
                route.Waypoints.Add(GetWaypoint(lines, i));
            }
            
            return route;
        }

        public void Export(IRoute route, string fileName)
        {
            throw new NotSupportedException("Exporting to a Nacos 1100 ECDIS file is not supported.");
        }

        private static void ValidateFileFormat(string[] lines)
        {
            // Any file shorter than 42 lines fails. The first check only gives a more specific
            // message when the header itself is cut short.
            if (lines.Length < FIRST_WAYPOINT_INDEX)
            {
                throw new Exception("Invalid Nacos 1100 ECDIS file format: header incomplete");
            }
            
            if (lines.Length < FIRST_WAYPOINT_INDEX + WAYPOINT_DATA_LINES)
            {
                throw new Exception("Invalid Nacos 1100 ECDIS file format: not enough waypoint data.");
            }
        }
        
        private static IRoute CreateRoute(string[] lines)
        {
            var route = Route.Create();
            var line = lines[ROUTE_ETD_INDEX].Trim();

            if (!long.TryParse(line, out var eta))
            {
                throw new Exception($"Invalid ETD value at line {ROUTE_ETD_INDEX + 1} in Nacos 1100 ECDIS file. Value: '{line}'");
            }

            // Unix seconds are turned into a DateTime that holds the UTC clock time with Kind
            // Unspecified.
            route.ETD = DateTimeOffset.FromUnixTimeSeconds(eta).DateTime;

            return route;
        }

        private static IWaypoint GetWaypoint(string[] lines, int currentWaypointIndex)
        {
            // Offsets 1 and 2 inside each block hold latitude and longitude. Parsing uses
            // invariant culture, so a dot is the decimal separator.
            var ns = lines[currentWaypointIndex + WAYPOINT_LATITUDE_INDEX].Trim();
            var ew = lines[currentWaypointIndex + WAYPOINT_LONGITUDE_INDEX].Trim();
            
            if (!double.TryParse(ns, NumberStyles.Float, CultureInfo.InvariantCulture, out var latitudeRad))
            {
                throw new Exception($"Invalid latitude value at line {currentWaypointIndex + WAYPOINT_LATITUDE_INDEX + 1} in Nacos 1100 ECDIS file. Value: '{ns}'");
            }
            
            if (!double.TryParse(ew, NumberStyles.Float, CultureInfo.InvariantCulture, out var longitudeRad))
            {
                throw new Exception($"Invalid longitude value at line {currentWaypointIndex + WAYPOINT_LONGITUDE_INDEX + 1} in Nacos 1100 ECDIS file. Value: '{ew}'");
            }
            
            // Converts radians to degrees; for example, 0.9163 gives about 52.5.
            var longitude = longitudeRad * 180 / Math.PI;
            var latitude = latitudeRad * 180 / Math.PI;
            var position = new Point(longitude, latitude);
            var legType = LegType.RhumbLine;
            // The speed setting is read again for each waypoint.
            var speed = VesselSettingsManager.GetSetting<int>(_ => _.DefaultSpeed);

            return new Waypoint(position, legType, speed);
        }
    }
}
