using System.Windows;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Data;
using Xunit;

namespace Chartplanner.Tests
{
    public class MappingTests
    {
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
