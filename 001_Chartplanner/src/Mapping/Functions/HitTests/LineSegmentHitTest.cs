/*
 * Decides whether a model line segment touches a WPF geometry, and the route hit tests use it to
 * check route pieces against a hit region. HitTest dispatches on the geometry's runtime type and
 * recurses through GeometryGroup children. PathGeometryHitTest breaks a path into straight
 * sub-segments and asks the model LineSegment whether the given segment intersects any of them.
 */
using System.Windows;
using System.Windows.Media;
using Chartplanner.Model;
using LineSegment = Chartplanner.Model.LineSegment;

namespace Chartplanner.Mapping.Functions.HitTests
{
    internal static class LineSegmentHitTest
    {
        public static bool HitTest(Geometry geometry, LineSegment lineSegment)
        {
            // Any RectangleGeometry counts as a hit without its rectangle being compared to the
            // segment. Geometry types other than the three handled here fall through to false.
            if (geometry is RectangleGeometry)
            {
                return true;
            }

            if (geometry is PathGeometry pathGeometry)
            {
                return PathGeometryHitTest(pathGeometry, lineSegment);
            }

            if (geometry is GeometryGroup geometryGroup)
            {
                foreach (var childGeometry in geometryGroup.Children)
                {
                    // Child bounds act as a cheap prefilter, so the recursive test only runs for
                    // children whose bounding box the segment reaches.
                    if (!lineSegment.IntersectsWith(childGeometry.Bounds))
                    {
                        continue;
                    }

                    if (HitTest(childGeometry, lineSegment))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool PathGeometryHitTest(PathGeometry pathGeometry, LineSegment lineSegment)
        {
            foreach (var figure in pathGeometry.Figures)
            {
                // Vertices chain across all segments of one figure, starting at that figure's
                // start point; each new figure restarts the chain.
                var lastPoint = figure.StartPoint;

                foreach (var segment in figure.Segments)
                {
                    // The cast assumes every segment is a PolyLineSegment; any other segment type
                    // throws InvalidCastException.
                    var polyLineSegment = (PolyLineSegment) segment;

                    var points = polyLineSegment.Points;

                    for (int i = 0, pointsCount = points.Count; i < pointsCount; i++)
                    {
                        var point = points[i];
                        var subLineSegment = new LineSegment(lastPoint, point);

                        if (lineSegment.IntersectsWith(subLineSegment))
                        {
                            return true;
                        }
                        lastPoint = point;
                    }
                }
            }

            return false;
        }
    }
}
