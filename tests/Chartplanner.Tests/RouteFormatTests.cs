/*
 * Round-trips a sample route through each exporter and reads it back through Routes.Import, which
 * must pick the provider itself from the file it is given. Import-only formats are fed
 * hand-written files through the same entry point. Positions are compared within a tolerance;
 * names, leg types, speeds and limits only where a format keeps them. Each test runs unlicensed in
 * its own storage root, while route files go to the system temp folder under unique names.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Chartplanner.License;
using Chartplanner.Manager.RouteImportExport;
using Chartplanner.Model;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    // Route files of the other formats, exported as the route menu does (Routes.<format>.Export)
    // and read back as File > Open does (Routes.Import, which asks each provider in turn).
    public class RouteFormatTests : IDisposable
    {
        public RouteFormatTests()
        {
            IO.OverrideStorageRootForTest();
            LicenseFactory.Manager.RevertToUnlicensed();
        }

        public void Dispose()
        {
            IO.CleanupStorageRootForTest();
        }

        /// <summary>
        /// A Guid name keeps files apart; with no lines the file is not created, leaving it to the
        /// exporter.
        /// </summary>
        private static string TempFile(string extension, params string[] lines)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            if (lines.Length > 0)
            {
                File.WriteAllLines(file, lines);
            }
            return file;
        }

        /// <summary>
        /// Coordinates east and west, north and south, so sign handling is exercised on both axes.
        /// </summary>
        private static IRoute SampleRoute()
        {
            var route = Route.Create();
            route.Waypoints.Add(new Waypoint(new Point(4.25, 52.5), LegType.GreatCircle, 12) { Name = "Start" });
            route.Waypoints.Add(new Waypoint(new Point(-1.5, 53.125), LegType.RhumbLine, 12) { Name = "Middle" });
            route.Waypoints.Add(new Waypoint(new Point(-3.75, -0.5), LegType.RhumbLine, 12) { Name = "End" });
            return route;
        }

        [Theory]
        [InlineData("Furuno", ".txt")]
        [InlineData("MarisECDISv3", ".rou")]
        [InlineData("MarisECDISv4", ".rtu")]
        [InlineData("TransasNaviSailor", ".rt3")]
        [InlineData("BOD", ".bod")]
        public void ExportedRouteReadsBack(string format, string extension)
        {
            // Any other name falls to the BOD provider, which the last inline case relies on.
            var provider = format switch
            {
                "Furuno" => Routes.Furuno,
                "MarisECDISv3" => Routes.MarisECDISv3,
                "MarisECDISv4" => Routes.MarisECDISv4,
                "TransasNaviSailor" => Routes.TransasNaviSailor,
                _ => Routes.BOD
            };
            var route = SampleRoute();
            var file = TempFile(extension);

            provider.Export(route, file);
            // Import receives only the path, so choosing the provider is left to it, not to the
            // test.
            var back = Routes.Import(file);

            Assert.NotNull(back);
            // Only positions are compared for these formats, one axis at a time.
            Assert.Equal(route.Waypoints.Select(w => w.Position.X), back.Waypoints.Select(w => w.Position.X), new Tolerance());
            Assert.Equal(route.Waypoints.Select(w => w.Position.Y), back.Waypoints.Select(w => w.Position.Y), new Tolerance());
        }

        // Admiralty e-Navigator: exported and read back with its positions, names, leg types and speeds.
        [Fact]
        public void AdmiraltyENavigatorKeepsNamesLegTypesAndSpeeds()
        {
            var route = SampleRoute();
            route.Waypoints[0].Speed = 14.5;
            var file = TempFile(".rtx");

            Routes.AdmiraltyENavigator.Export(route, file);
            var back = Routes.Import(file);

            Assert.Equal(route.Waypoints.Select(w => w.Position.X), back.Waypoints.Select(w => w.Position.X), new Tolerance());
            Assert.Equal(route.Waypoints.Select(w => w.Position.Y), back.Waypoints.Select(w => w.Position.Y), new Tolerance());
            Assert.Equal(new[] { "Start", "Middle", "End" }, back.Waypoints.Select(w => w.Name));
            Assert.Equal(LegType.GreatCircle, back.Waypoints[0].LegType);
            // Compared to 6 decimal places, so the speed set on the first waypoint must come back
            // as 14.5.
            Assert.Equal(14.5, back.Waypoints[0].Speed, 6);
        }

        [Fact]
        public void BodFileCarriesValidChecksums()
        {
            var file = TempFile(".bod");

            Routes.BOD.Export(SampleRoute(), file);

            var lines = File.ReadAllLines(file);
            // One waypoint sentence per waypoint and one bearing sentence per leg: three waypoints
            // give three and two.
            Assert.Equal(3, lines.Count(l => l.StartsWith("$GPWPL,")));
            Assert.Equal(2, lines.Count(l => l.StartsWith("$GPBOD,")));
            Assert.Contains("$GPRTE,1,1,c,1,Start,Middle,End*", string.Join("\n", lines));
            foreach (var line in lines)
            {
                // Each checksum is the XOR of every character after the leading $ up to the *,
                // written as two uppercase hex digits; for $AB*03, 'A' 0x41 XOR 'B' 0x42 gives
                // 0x03.
                var star = line.IndexOf('*');
                var sum = line.Substring(1, star - 1).Aggregate(0, (s, c) => s ^ c);
                Assert.Equal(sum.ToString("X2"), line.Substring(star + 1));
            }
        }

        [Fact]
        public void JrcRouteSheetImports()
        {
            // Lines starting with // are comments; degrees and minutes sit in separate fields with
            // the hemisphere after them, and the second row leaves its optional fields empty.
            var file = TempFile(".csv",
                "// ROUTE SHEET exported by JRC ECDIS.",
                "// <<NOTE>>This strings // indicate comment column/cells. You can edit freely.",
                "// Sample,<Normal>,",
                "// WPT No.,LAT,,,LON,,,PORT[NM],STBD[NM],Arr. Rad[NM],Speed[kn],Sail(RL/GC),ROT[deg/min],Turn Rad[NM],Time Zone,,Name",
                "0,35,39.000,N,139,46.500,E,0.200,0.300,0.500,10.0,GC,10.0,0.800,+09,00,TOKYO",
                "1,34,30.000,S,120,15.000,W,,,,,RL,,,,,");

            var route = Routes.Import(file);

            Assert.Equal(2, route.Waypoints.Count);
            // 35° 39.000' N is 35 + 39/60 = 35.65 and 139° 46.500' E is 139 + 46.5/60 = 139.775; S
            // and W make the second row -34.5 and -120.25.
            Assert.Equal(35.65, route.Waypoints[0].Position.Y, 6);
            Assert.Equal(139.775, route.Waypoints[0].Position.X, 6);
            Assert.Equal(-34.5, route.Waypoints[1].Position.Y, 6);
            Assert.Equal(-120.25, route.Waypoints[1].Position.X, 6);
            Assert.Equal("TOKYO", route.Waypoints[0].Name);
            Assert.Equal(LegType.GreatCircle, route.Waypoints[0].LegType);
            Assert.Equal(10.0, route.Waypoints[0].Speed, 6);
            Assert.Equal(0.8m, route.Waypoints[0].TurnRadius);
            // The first row's PORT and STBD limits, 0.200 and 0.300, become the cross-track
            // distances of the leg starting there.
            Assert.Equal(0.2m, route.Legs[0].PortsideXtd);
            Assert.Equal(0.3m, route.Legs[0].StarboardXtd);
        }

        [Fact]
        public void KelvinHughesMantaRouteImports()
        {
            // WP and LEG lines alternate; the LEG line between A and B carries the course type of
            // the first leg.
            var file = TempFile(".route",
                "KH Manta Radar, Route File Version, 1.02",
                "Header WP, Name, Turn Type, Latitude, Longitude",
                "Header LEG, , Course Type",
                "WP,A,TURN,52 30.000N,004 15.000E",
                "LEG,,GREAT CIRCLE",
                "WP,B,TURN,53 07.500N,001 30.000W");

            var route = Routes.Import(file);

            Assert.Equal(2, route.Waypoints.Count);
            // 52 30.000N is 52 + 30/60 = 52.5, and 001 30.000W is -(1 + 30/60) = -1.5.
            Assert.Equal(52.5, route.Waypoints[0].Position.Y, 6);
            Assert.Equal(-1.5, route.Waypoints[1].Position.X, 6);
            // The GREAT CIRCLE leg shows up as the leg type of A, the waypoint it leaves from.
            Assert.Equal(LegType.GreatCircle, route.Waypoints[0].LegType);
        }

        [Fact]
        public void Nacos1100EcdisRouteImports()
        {
            // A block of 13 header lines, then 29 lines per waypoint, all "0" at first; two
            // waypoints give 13 + 2 * 29 = 71 lines.
            var lines = Enumerable.Repeat("0", 13 + 2 * 29).ToArray();
            lines[0] = "ATLAS/PS-Ev2.0";
            // Index 5 holds the value the route is expected to report as its ETD.
            lines[5] = "1700000000";
            // Within a waypoint's block, offset 1 holds the latitude and offset 2 the longitude,
            // in radians: 52.5° becomes 52.5 * π / 180 ≈ 0.9163. "R" with the invariant culture
            // writes every digit with a dot as separator on any machine.
            lines[13 + 1] = (52.5 * Math.PI / 180).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            lines[13 + 2] = (4.25 * Math.PI / 180).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            lines[13 + 29 + 1] = (-0.5 * Math.PI / 180).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            var file = TempFile(".txt", lines);

            var route = Routes.Import(file);

            Assert.Equal(2, route.Waypoints.Count);
            Assert.Equal(52.5, route.Waypoints[0].Position.Y, 6);
            Assert.Equal(4.25, route.Waypoints[0].Position.X, 6);
            Assert.Equal(-0.5, route.Waypoints[1].Position.Y, 6);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20), route.ETD);
        }

        /// <summary>
        /// Coordinates match within 1e-4, so values rounded when written still count as equal.
        /// </summary>
        private class Tolerance : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-4;
            /// <summary>
            /// A constant hash puts every value in one bucket, leaving Equals alone to decide.
            /// </summary>
            public int GetHashCode(double obj) => 0;
        }
    }
}
