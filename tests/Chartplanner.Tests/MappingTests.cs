using System.Windows;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Data;
using Xunit;
using System;
using System.Collections.Generic;
using Chartplanner.Mapping.Calculators;
using Chartplanner.Mapping.Validators;
using Chartplanner.Model;
using Chartplanner.CpModel.Undoable;
using Chartplanner.Mapping.Windows;
using Chartplanner.Storage;
using System.IO;
using System.Windows.Media.Imaging;
using Chartplanner.Resources.Themes;
using ChartplannerMapping.TileProviders;
using HarmonyLib;

namespace Chartplanner.Tests
{
    public class MappingTests
    {
        // A leg's distance and courses follow its start waypoint's leg type (the shorter way
        // across the date line), and its sailing time (the next ETA) follows the start speed.
        [Theory]
        [InlineData(LegType.GreatCircle, -10, 10, 769.04, 82.31, 97.69, 64 * 60 + 5)]
        [InlineData(LegType.RhumbLine, -10, 10, 771.35, 90, 90, 64 * 60 + 16)]
        [InlineData(LegType.RhumbLine, 170, -170, 771.35, 90, 90, 64 * 60 + 16)]
        [InlineData(LegType.RhumbLine, 10, -10, 771.35, 270, 270, 64 * 60 + 16)]
        public void LegGivesDistanceCourseAndSailingTime(LegType legType, double fromLongitude, double toLongitude,
            double distance, double initialCourse, double finalCourse, int minutes)
        {
            var leg = new Leg(new Waypoint(new Point(fromLongitude, 50), legType, 12), new Waypoint(new Point(toLongitude, 50), legType, 12));

            Assert.Equal(distance, leg.Distance, 2);
            Assert.Equal(initialCourse, leg.InitialCourse, 2);
            Assert.Equal(finalCourse, leg.FinalCourse, 2);
            Assert.Equal(TimeSpan.FromMinutes(minutes), leg.Duration);
        }

        // The waypoint window's speed is that of the leg ending at the waypoint, which its start
        // waypoint holds.
        [Fact]
        public void WaypointWindowSpeedIsKeptForTheIncomingLeg()
        {
            IO.OverrideStorageRootForTest();
            // The edit is registered for undo with the main model.
            Helper.Utils.BaseFactory.RegisterInstance(new ModulesTests.MainModelWithoutNtm().Model, true);
            try
            {
                var route = Route.Create();
                var start = new Waypoint(new Point(0, 50), LegType.RhumbLine, 12);
                var waypoint = new Waypoint(new Point(1, 50), LegType.RhumbLine, 8);
                route.Waypoints.Add(start);
                route.Waypoints.Add(waypoint);
                var eventManager = new MappingEventManager();

                new WaypointViewModel(waypoint, route, new LegsManager(eventManager, new MapView(false)), eventManager) { Speed = 8 };

                Assert.Equal(8, start.Speed);
            }
            finally
            {
                Helper.Utils.BaseFactory.RegisterInstance<IMainModel>(null, true);
                IO.CleanupStorageRootForTest();
            }
        }

        // On the starting waypoint the window edits the route's ETD: a date edit counts as a
        // change of the waypoint, and undo gives back the ETD and name it had.
        [Fact]
        public void StartingWaypointEtdEditIsTrackedAndUndone()
        {
            IO.OverrideStorageRootForTest();
            Helper.Utils.BaseFactory.RegisterInstance(new ModulesTests.MainModelWithoutNtm().Model, true);
            try
            {
                var route = Route.Create();
                var start = new Waypoint(new Point(0, 50), LegType.RhumbLine, 12) { Name = "Start" };
                route.Waypoints.Add(start);
                var etd = route.ETD;
                var revision = start.Revision;
                var eventManager = new MappingEventManager();

                new WaypointViewModel(start, route, new LegsManager(eventManager, new MapView(false)), eventManager) { Date = etd.Date.AddDays(1) };
                Assert.Equal(revision + 1, start.Revision);

                var action = new LegAndWaypointEditUndoableAction(null, start, route);
                action.DoAction((leg, waypoint, r) => { r.ETD = etd.AddDays(2); waypoint.Name = "Other"; });
                action.Undo(null);

                Assert.Equal(etd.Date.AddDays(1), route.ETD.Date);
                Assert.Equal("Start", start.Name);
            }
            finally
            {
                Helper.Utils.BaseFactory.RegisterInstance<IMainModel>(null, true);
                IO.CleanupStorageRootForTest();
            }
        }

        // A leg's route check result is cached for the safety contour it was checked with; a
        // check with another contour does not find it.
        [Fact]
        public void RouteCheckCacheKeepsResultsPerSafetyContour()
        {
            var leg = new Leg(new Waypoint(new Point(3.25, 51.5), LegType.RhumbLine, 12), new Waypoint(new Point(3.75, 51.5), LegType.RhumbLine, 12));
            EncViewer.RouteChecks.RouteCheckCache.AddToCache(leg, 10, new EncViewer.RouteChecks.Models.RouteCheckResult());

            Assert.True(EncViewer.RouteChecks.RouteCheckCache.TryGetFromCache(leg, 10, out _));
            Assert.False(EncViewer.RouteChecks.RouteCheckCache.TryGetFromCache(leg, 20, out _));
        }

        // A turn whose radius needs more room than its legs give is reported for its waypoint;
        // a turn that fits is not.
        [Theory]
        [InlineData(5, true)]
        [InlineData(1, false)]
        public void TurnRadiusTooLargeForItsLegsIsReported(double radius, bool reported)
        {
            // Legs of 3 NM with a right angle at the middle waypoint.
            var start = new Waypoint(new Point(0, 0), LegType.RhumbLine, 10);
            var turn = new Waypoint(new Point(0.05, 0), LegType.RhumbLine, 10) { Name = "WP2", TurnRadius = (decimal)radius };
            var end = new Waypoint(new Point(0.05, 0.05), LegType.RhumbLine, 10);
            var scale = 256 * Math.Pow(2, 12);
            var eventManager = new MappingEventManager();
            string errors = null;
            eventManager.TurnValidationErrorsChanged += (s, e) => errors = e.Errors;

            var calculatedLegs = LegsCalculator.CalculateLegPoints(new List<Leg> { new Leg(start, turn), new Leg(turn, end) }, scale);
            LegsEdgeCaseCalculator.FixEdgeCases(calculatedLegs, scale);
            var validator = new TurnValidator();
            validator.ValidateTurns(calculatedLegs, eventManager);

            Assert.Equal(reported, validator.TurnValidationErrors.Exists(x => x.Waypoint == turn));
            Assert.Equal(reported, errors.Contains("WP2"));
        }

        // The mouse position over the map is projected back to a position on the earth; east of
        // 180° the map wraps, so the longitude continues from -180°.
        [Fact]
        public void MapPositionProjectsBackAcrossTheDateLine()
        {
            var mapView = new MapView(false);
            mapView.SetZoomLevel(new ZoomLevel(3));
            mapView.ZoomLevelChanged(3, 800, 600);
            mapView.ChangeSize(800, 600);
            mapView.SetScaledProjectedPosition(new Point(179, 60));

            var centre = mapView.GetWorldPosition(mapView.CalculateProjectedPosition(new Point(400, 300)));
            Assert.Equal(179, centre.X, 6);
            Assert.Equal(60, centre.Y, 6);

            // 50 px at map size 2048 is 50 * 360 / 2048 = 8.79° further east.
            var east = mapView.GetWorldPosition(mapView.CalculateProjectedPosition(new Point(450, 300)));
            Assert.Equal(179 + 50 * 360.0 / 2048 - 360, east.X, 6);
            Assert.Equal(60, east.Y, 6);
        }

        // Zooming to a chart's coverage picks the largest zoom at which it fits: 1/64 of the map is
        // 512 px at zoom 7 (map 2^15 px) and 1024 px at zoom 8, so in a 1000 px view the zoom is 7.
        [Fact]
        public void CoverageZoomIsTheLargestAtWhichItFits()
        {
            var mapView = new MapView(false);
            mapView.SetSize(new Size(1000, 1000), 1000, 1000);
            mapView.SetMapPositionAndZoomLevel(new Rect(0.5, 0.5, 1.0 / 64, 1.0 / 64));
            Assert.Equal(7, mapView.ZoomLevel.Value);
        }

        // WPF's BitmapDecoder is not in Mono: GetTileInternal's call to it is pointed at
        // System.Drawing (libpng, which checks each chunk's CRC), which decodes the PNG that the
        // provider built and gives back its size.
        private class TileDecoded : Exception
        {
            public TileDecoded(System.Drawing.Size size) => Size = size;
            public System.Drawing.Size Size { get; }
        }

        private static object DecodeWithSystemDrawing(Stream bitmapStream, int createOptions, int cacheOption)
        {
            using (var image = System.Drawing.Image.FromStream(bitmapStream))
                throw new TileDecoded(image.Size);
        }

        private static IEnumerable<CodeInstruction> CallSystemDrawing(IEnumerable<CodeInstruction> instructions)
        {
            var create = typeof(BitmapDecoder).GetMethod(nameof(BitmapDecoder.Create), new[] { typeof(Stream), typeof(BitmapCreateOptions), typeof(BitmapCacheOption) });
            foreach (var instruction in instructions)
                yield return instruction.Calls(create) ? new CodeInstruction(System.Reflection.Emit.OpCodes.Call, AccessTools.Method(typeof(MappingTests), nameof(DecodeWithSystemDrawing))) : instruction;
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int symlink(string target, string linkPath);

        // Each display mode puts its own palette chunk before the stored tile.
        [Theory]
        [InlineData(DisplayMode.Light)]
        [InlineData(DisplayMode.Dusk)]
        [InlineData(DisplayMode.Dark)]
        public void BaseMapTileDecodesInEveryDisplayMode(DisplayMode displayMode)
        {
            typeof(AppTheme).GetProperty(nameof(AppTheme.CurrentDisplayMode)).SetValue(null, displayMode);
            var workingDirectory = Environment.CurrentDirectory;
            try
            {
                // The provider opens ".\map.idx" and ".\map.idt" in the program's folder, its
                // working folder. Mono checks that each exists through MONO_IOMAP, and then maps
                // it by a name that keeps the backslash: on Linux both names are laid down.
                var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ChartplannerBaseMap")).FullName;
                foreach (var file in new[] { "map.idx", "map.idt" })
                {
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file), true);
                    if (Path.DirectorySeparatorChar == '/')
                        symlink(Path.Combine(folder, file), Path.Combine(folder, ".\\" + file));
                }
                Environment.CurrentDirectory = folder;
                new Harmony("Chartplanner.Tests.MappingTests").Patch(AccessTools.Method(typeof(BaseMapProvider), "GetTileInternal"),
                    transpiler: new HarmonyMethod(typeof(MappingTests), nameof(CallSystemDrawing)));
                BaseMapProvider.Instance.ClearBitmapCache();
                var decoded = Assert.Throws<TileDecoded>(() => BaseMapProvider.Instance.GetTile(2, 1, 1));
                Assert.Equal(new System.Drawing.Size(256, 256), decoded.Size);
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
                typeof(AppTheme).GetProperty(nameof(AppTheme.CurrentDisplayMode)).SetValue(null, DisplayMode.Light);
            }
        }
    }
}
