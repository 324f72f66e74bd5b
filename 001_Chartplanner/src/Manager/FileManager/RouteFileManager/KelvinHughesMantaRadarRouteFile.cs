/*
 * Reads a Kelvin Hughes Manta radar route file, version 1.02, into a route whose waypoints all use
 * the speed given to the constructor. ImportFile first checks the exact first line and the
 * presence of the WP and LEG header lines. GetLinePairs then walks the WP and LEG lines in order,
 * pairing each waypoint's position with the course type from the LEG lines that follow it. Parse
 * errors surface as exceptions, which CheckFile turns into false by running the full import.
 */
using System;
using System.Globalization;
using System.IO;
using Chartplanner.Manager.RouteImportExport;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Chartplanner.Model;
using System.Collections.Generic;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Manager.FileManager.RouteFileManager
{
    public class KelvinHughesMantaRadarRouteFile : IRouteProvider
    {
        private readonly int _defaultSpeed;

        public KelvinHughesMantaRadarRouteFile(int defaultSpeed)
        {
            _defaultSpeed = defaultSpeed;
        }

        public bool CheckFile(string fileName)
        {
            try
            {
                // Probing runs the complete import, so a parse failure anywhere in the file makes
                // CheckFile return false.
                ImportFile(fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Export(IRoute route, string fileName)
        {
            throw new NotImplementedException();
        }

        public IRoute Import(string fileName)
        {
            return ImportFile(fileName);
        }

        private IRoute ImportFile(string fileName)
        {
            var lines = File.ReadAllLines(fileName);

            if (lines.Count() == 0)
            {
                throw new Exception("No lines");
            }

            // The first line must match exactly, including case and spacing.
            if (lines[0] != "KH Manta Radar, Route File Version, 1.02")
            {
                throw new Exception("File is not a KH Manta Radar Route File Version 1.02");
            }

            // The header lines may appear anywhere in the file; only their starting text is
            // checked.
            if (!lines.Any(l => l.StartsWith("Header WP, Name, Turn Type, Latitude, Longitude")))
            {
                throw new Exception("No compatible Header WP line found");
            }

            if (!lines.Any(l => l.StartsWith("Header LEG, , Course Type")))
            {
                throw new Exception("No compatible Header LEG line found)");
            }

            var route = Route.Create();

            foreach (var (latLong, legType) in GetLinePairs(lines))
            {   
                route.Waypoints.Add(new Waypoint(latLong, legType, _defaultSpeed));
            }

            return route;
        }
        /// <summary>
        /// Holds each waypoint back until the next WP line or the end of the file, so LEG lines
        /// between two WP lines set the leg type of the earlier waypoint. legType is never reset,
        /// so a waypoint without its own LEG line inherits the previous type, and before any LEG
        /// line the enum default is used. For example, WP A, LEG RHUMB, WP B, LEG GREAT CIRCLE, WP
        /// C yields A RhumbLine, B GreatCircle and C GreatCircle.
        /// </summary>
        private IEnumerable<(Point latLong, LegType legType)> GetLinePairs(string[] lines)
        {
            double? lat = null;
            double? @long = null;
            LegType? legType = null;
            
            foreach (var line in lines)
            {
                if (IsWayPointLine(line))
                {
                    if (lat != null)
                    {
                        // Point takes X then Y, so longitude goes first.
                        yield return (new Point(@long.Value, lat.Value), legType.GetValueOrDefault());
                    }

                    var parts = GetWaypointLineParts(line);
                    // Field positions follow the WP header: 0 is WP, 1 the name, 2 the turn type,
                    // 3 the latitude and 4 the longitude. A line with fewer fields throws
                    // IndexOutOfRangeException.
                    lat = ParseLatitudeOrLongitude(parts[3]);
                    @long = ParseLatitudeOrLongitude(parts[4]);
                }
                else if (IsLegLine(line) && lat != null)
                {
                    // Course type is field 2, per the LEG header. LEG lines before the first WP
                    // line are skipped by the lat check above.
                    var rhumbOrGreatCircle = GetWaypointLineParts(line)[2];
                    // Values are compared exactly, without trimming. Any other text throws and
                    // ends the import.
                    legType = rhumbOrGreatCircle switch
                    {
                        "RHUMB" => LegType.RhumbLine,  
                        "GREAT CIRCLE" => LegType.GreatCircle,
                        _ => throw new Exception($"Unknown course type '{rhumbOrGreatCircle}'")
                    };
                }
            }

            if (lat != null)
            {
                yield return (new Point(@long.Value, lat.Value), legType.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Escaped commas ("\,") are swapped for a placeholder before splitting, then restored as
        /// plain commas. For example, "WP,Dock\, North,..." gives a name field of "Dock, North".
        /// </summary>
        private static string[] GetWaypointLineParts(string line)
        {
            return line
                .Replace(@"\,", "***COMMA***")
                .Split(',')
                .Select(x => x.Replace("***COMMA***", ","))
                .ToArray();
        }

        private bool IsWayPointLine(string lineFromInputFile)
        {
            return lineFromInputFile.StartsWith("WP,");
        }

        private bool IsLegLine(string lineFromInputFile)
        {
            return lineFromInputFile.StartsWith("LEG,");
        }

        /// <summary>
        /// parse a kelvin hughes manta lat or long (degrees, decimal minutes and N, E, S or W)
        /// into a decimal value
        /// </summary>
        private double ParseLatitudeOrLongitude(string latOrLongString)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(latOrLongString))
                {
                    throw new ArgumentException();
                }

                // The last character gives the hemisphere, and with it the sign.
                var cardinalDirection = latOrLongString.Substring(latOrLongString.Length - 1, 1);

                var mod = cardinalDirection switch
                {
                    "N" or "E" => 1,
                    "S" or "W" => -1,
                    _ => throw new ArgumentException(cardinalDirection + " instead of NSWE")
                };
                
                // Every character other than a digit or a dot becomes an underscore, so degrees
                // and minutes split apart. For example, "52 22.500N" gives "52", "22.500" and "",
                // so the result is 52 + 22.5 / 60 = 52.375, positive for N.
                var parts = Regex.Replace(latOrLongString, "[^0-9\\.]", "_").Split('_');

                return (double.Parse(parts[0]) + (double.Parse(parts[1], CultureInfo.InvariantCulture) / 60)) * mod;
            }
            catch (Exception ex)
            {
                // Wraps any failure with the original text, so the message shows which value was
                // rejected.
                throw new Exception("Unrecognized lat/long '" + latOrLongString + "'", ex);
            }
        }
    }
}
