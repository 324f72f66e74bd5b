/*
 * Tests whether a point lies inside a WPF geometry by counting crossings of a horizontal ray with
 * the path edges (even-odd rule). HitTest handles rectangles and paths, and for a GeometryGroup it
 * filters children by their bounds before recursing into them. PathGeometryHitTest walks the
 * vertices of every PolyLineSegment in every figure.
 */
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Mapping.Functions.HitTests
{
    internal static class PointHitTest
    {
        public static bool HitTest(Geometry geometry, Point point)
        {
            if (geometry is RectangleGeometry)
            {
                return true;
            }

            if (geometry is PathGeometry pathGeometry)
            {
                return PathGeometryHitTest(pathGeometry, point);
            }

            if (geometry is GeometryGroup geometryGroup)
            {
                foreach (var childGeometry in geometryGroup.Children)
                {
                    if (!childGeometry.Bounds.Contains(point))
                    {
                        continue;
                    }

                    if (HitTest(childGeometry, point))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool PathGeometryHitTest(PathGeometry pathGeometry, Point point)
        {
            // One parity flag is shared by all figures, so a point that lies inside two
            // overlapping figures ends up counted as outside.
            var oddNodes = false;

            foreach (var figure in pathGeometry.Figures)
            {
                var startPoint = figure.StartPoint;

                foreach (var segment in figure.Segments)
                {
                    var points = ((PolyLineSegment) segment).Points;

                    for (int i = 0, pointsCount = points.Count; i < pointsCount; i++)
                    {
                        var endPoint = points[i];
                        // The half-open test takes one end strictly below point.Y and the other at
                        // or above it. This counts a crossing through a vertex lying exactly on
                        // the line once, and it guarantees the two Y values differ, so the
                        // division below never divides by zero.
                        if (startPoint.Y < point.Y && endPoint.Y >= point.Y ||
                            startPoint.Y >= point.Y && endPoint.Y < point.Y)
                        {
                            // This is the X where the edge crosses the horizontal line through the
                            // point; a crossing left of the point flips the parity. Example: edge
                            // (0,0) to (4,4) and point (3,2) give 0 + 4*2/4 = 2, which is less
                            // than 3, so the flag flips.
                            if (startPoint.X + (endPoint.X - startPoint.X) * (point.Y - startPoint.Y) /
                                (endPoint.Y - startPoint.Y) < point.X)
                            {
                                oddNodes = !oddNodes;
                            }
                        }

                        startPoint = endPoint;
                    }
                }
            }

            return oddNodes;
        }
    }
}
