using System;
using System.Windows;
using System.Windows.Media;

namespace ChartplannerMapping
{
    internal class MercatorProjection
    {
        //
        // Summary:
        //     Web mercator maximum north latitude.
        private const double MaximumLatitude = 85.05112877980659;

        //
        // Summary:
        //     1/(2 * pi)
        private const double _oneRadian = 0.15915494309189535;

        //
        // Summary:
        //     180.0/pi
        private const double _degreesPerRadian = 57.29577951308232;

        //
        // Summary:
        //     Calculates the Mercator projection map location as an Point for a location
        //
        //
        // Parameters:
        //   point:
        //     The location to project.
        //
        // Returns:
        //     The map coordinate of the specified location.
        public static Point Project(Point point)
        {
            return Project(point.X, point.Y);
        }

        /// <summary>
        /// Calculates the Mercator projection map location as an Point for a Longitude, Latitude
        /// </summary>
        /// <param name="point">The point to project.</param>
        /// <param name="scale">The factor applied to the projected coordinate.</param>
        /// <returns>The scaled map coordinate of the specified location.</returns>
        public static Point Project(Point point, double scale)
        {
            Point mapPoint = Project(point.X, point.Y);
            return new Point(mapPoint.X * scale, mapPoint.Y * scale);
        }

        //
        // Summary:
        //     Calculates the Mercator projection map location as a Point
        //     for a Location based on latitude and longitude values.
        //
        // Parameters:
        //   longitude:
        //     The longitude of the location.
        //
        //   latitude:
        //     The latitude of the location.
        //
        // Returns:
        //     The map coordinate of the specified location.
        public static Point Project(double longitude, double latitude)
        {
            // Latitudes beyond the web Mercator limit are clamped, because the log term grows
            // without bound toward the poles and is infinite at ±90.
            if (latitude > MaximumLatitude)
            {
                latitude = MaximumLatitude;
            }
            else if (latitude < -MaximumLatitude)
            {
                latitude = -MaximumLatitude;
            }

            // Normalised x in 0..1: longitude -180 maps to 0, 0 to 0.5, and 180 to 1. Longitudes
            // outside ±180 are not wrapped and land outside that range.
            double x = longitude / 360.0 + 0.5;
            double sinLatitude = Math.Sin(latitude * Math.PI / 180.0);
            // The constant is 1/(4π), so y = 0.5 - ln((1+sinφ)/(1-sinφ))/(4π). The equator gives
            // 0.5, the north limit about 0, and the south limit about 1, so y grows southward.
            double y = 0.5 - 0.07957747154594767 * Math.Log((1.0 + sinLatitude) / (1.0 - sinLatitude));
            return new Point(x, y);
        }

        //
        // Summary:
        //     Calculates the longitude and latitude as a Point
        //     for a Mercator projection map coordinate.
        //
        // Parameters:
        //   point:
        //     The map coordinate to inverse project.
        //
        // Returns:
        //     The longitude and latitude of the specified map coordinate.
        public static Point Inverse(Point point)
        {
            return Inverse(point.X, point.Y);
        }

        //
        // Summary:
        //     Calculates the longitude and latitude as a Point
        //     for a scaled Mercator projection map coordinate.
        //
        // Parameters:
        //   point:
        //     The scaled map coordinate to inverse project.
        //
        //   scale:
        //     The factor the map coordinate is scaled by.
        //
        // Returns:
        //     The longitude and latitude of the specified map coordinate.
        public static Point Inverse(Point point, double scale)
        {
            return Inverse(point.X / scale, point.Y / scale);
        }

        //
        // Summary:
        //     Calculates the longitude and latitude as a Point
        //     for a Mercator projection map coordinate.
        //
        // Parameters:
        //   x:
        //     The horizontal map coordinate to inverse project.
        //
        //   y:
        //     The vertical map coordinate to inverse project.
        //
        // Returns:
        //     The longitude and latitude of the specified map coordinate.
        public static Point Inverse(double x, double y)
        {
            // y is clamped to 0..1 so the result stays within the clamped latitude range of
            // Project; x is not clamped.
            if (y > 1.0)
            {
                y = 1.0;
            }

            if (y < 0)
            {
                y = 0;
            }
            double longitude = (x - 0.5) * 360.0;

            // Inverse of Project: y = 0.5 gives exp(0) = 1 and atan(1)·2 = 90°, so latitude is 0.
            double latitude = 90.0 - Math.Atan(Math.Exp((2 * y - 1) * Math.PI)) * 2.0 * _degreesPerRadian;
            return new Point(longitude, latitude);
        }

        //
        // Summary:
        //     Calculates the longitude and latitude as a Point
        //     for a scaled Mercator projection map coordinate.
        //
        // Parameters:
        //   x:
        //     The scaled horizontal map coordinate to inverse project.
        //
        //   y:
        //     The scaled vertical map coordinate to inverse project.
        //
        //   scale:
        //     The factor the map coordinate is scaled by.
        //
        // Returns:
        //     The longitude and latitude of the specified map coordinate.
        public static Point Inverse(double x, double y, double scale)
        {
            return Inverse(x / scale, y / scale);
        }

        /// <summary>
        /// Projects the geometry in place, then freezes it, so it must not already be frozen. The
        /// geometry returned is the same instance that was passed in.
        /// </summary>
        public static Geometry Project(Geometry geometry)
        {
            if (geometry is GeometryGroup geometryGroup)
            {
                // Each child is projected and frozen in place; the return value is not needed.
                foreach (Geometry childGeometry in geometryGroup.Children)
                    Project(childGeometry);
            }
            else if (geometry is RectangleGeometry rectangleGeometry)
            {
                Rect rect = rectangleGeometry.Rect;
                rectangleGeometry.Rect = new Rect(Project(rect.TopLeft), Project(rect.BottomRight));
            }
            else if (geometry is EllipseGeometry ellipseGeometry)
            {
                Point point = Project(ellipseGeometry.Center);
                // The radius is taken from the projected offset between the centre and the bounds
                // corner. If both offsets are positive, the Y radius is rebuilt from X to keep the
                // original axis ratio, because Mercator stretches vertical distances.
                Point topLeft = Project(ellipseGeometry.Bounds.TopLeft);
                Vector vector = point - topLeft;
                if (vector.X > 0.0 && vector.Y > 0.0)
                    vector.Y = vector.X * ellipseGeometry.RadiusY / ellipseGeometry.RadiusX;
                ellipseGeometry.Center = point;
                ellipseGeometry.RadiusX = vector.X;
                ellipseGeometry.RadiusY = vector.Y;
            }
            else if (geometry is PathGeometry pathGeometry)
            {
                foreach (PathFigure pathFigure in pathGeometry.Figures)
                {
                    pathFigure.StartPoint = Project(pathFigure.StartPoint);
                    foreach (PathSegment pathSegment in pathFigure.Segments)
                    {
                        // Every segment must be a PolyLineSegment; any other segment type throws
                        // InvalidCastException here.
                        PointCollection points = ((PolyLineSegment)pathSegment).Points;
                        for (int index = 0; index < points.Count; ++index)
                            points[index] = Project(points[index]);
                    }
                }
            }
            geometry.Freeze();
            return geometry;
        }
    }
}
