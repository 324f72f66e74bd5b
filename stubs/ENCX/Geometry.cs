// Stand-in for the ENCX chart renderer SDK's geometry objects (pixel size and point, geographic rectangle and points).
using System.Collections.Generic;

namespace ENCX
{
    public class PixelSize
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class PixelPoint
    {
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class GeoRect
    {
        public double LatN { get; set; }
        public double LatS { get; set; }
        public double LonW { get; set; }
        public double LonE { get; set; }
    }

    public class GeoPoints
    {
        private readonly List<double[]> _points = new List<double[]>();

        public void AddLatLon(double lat, double lon)
        {
            _points.Add(new[] { lat, lon });
        }
    }

    /// <summary>
    /// Watches the dongle; the stand-in has none to watch.
    /// </summary>
    public class DongleObserver
    {
    }

    public enum PaletteType
    {
        PalDay,
        PalDusk,
        PalNight
    }

    public enum S57Projection
    {
        S57Projection_Mercator
    }
}
