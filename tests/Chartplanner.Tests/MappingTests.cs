using System.Windows;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Data;
using Xunit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Chartplanner.Mapping.Calculators;
using Chartplanner.Mapping.Validators;
using Chartplanner.Model;

namespace Chartplanner.Tests
{
    public class MappingTests
    {
        // Waypoint holds a WPF converter and cannot load under Mono; the legs take any IWaypoint.
        private class TestWaypoint : IWaypoint
        {
            public TestWaypoint(double longitude, double latitude, LegType legType, double speed)
            {
                Position = new Point(longitude, latitude);
                LegType = legType;
                Speed = speed;
            }

            public int Id { get; set; }
            public int Revision { get; set; }
            public string Name { get; set; }
            public decimal TurnRadius { get; set; }
            public DateTime ETA { get; set; }
            public LegType LegType { get; set; }
            public double Speed { get; set; }
            public Point Position { get; set; }
            public string DecimalPositionString => null;
            public string LegTypeString => null;
            public string PositionLatString => null;
            public string PositionLonString => null;
            public string PositionString => null;
            public event EventHandler OnPositionChanged;
            public event EventHandler OnLegTypeChanged;
            public event EventHandler OnSpeedChanged;
            public event PropertyChangedEventHandler PropertyChanged;
        }

        // A leg's distance and courses follow its start waypoint's leg type (the shorter way
        // across the date line), and its sailing time (the next ETA) follows the start speed.
        [Theory]
        [InlineData(LegType.GreatCircle, -10, 10, 769.04, 82.31, 97.69, 64 * 60 + 5)]
        [InlineData(LegType.RhumbLine, -10, 10, 771.35, 90, 90, 64 * 60 + 16)]
        [InlineData(LegType.RhumbLine, 170, -170, 771.35, 90, 90, 64 * 60 + 16)]
        public void LegGivesDistanceCourseAndSailingTime(LegType legType, double fromLongitude, double toLongitude,
            double distance, double initialCourse, double finalCourse, int minutes)
        {
            var leg = new Leg(new TestWaypoint(fromLongitude, 50, legType, 12), new TestWaypoint(toLongitude, 50, legType, 12));

            Assert.Equal(distance, leg.Distance, 2);
            Assert.Equal(initialCourse, leg.InitialCourse, 2);
            Assert.Equal(finalCourse, leg.FinalCourse, 2);
            Assert.Equal(TimeSpan.FromMinutes(minutes), leg.Duration);
        }

        // A turn whose radius needs more room than its legs give is reported for its waypoint;
        // a turn that fits is not.
        [Theory]
        [InlineData(5, true)]
        [InlineData(1, false)]
        public void TurnRadiusTooLargeForItsLegsIsReported(double radius, bool reported)
        {
            // Legs of 3 NM with a right angle at the middle waypoint.
            var start = new TestWaypoint(0, 0, LegType.RhumbLine, 10);
            var turn = new TestWaypoint(0.05, 0, LegType.RhumbLine, 10) { Name = "WP2", TurnRadius = (decimal)radius };
            var end = new TestWaypoint(0.05, 0.05, LegType.RhumbLine, 10);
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
    }
}
