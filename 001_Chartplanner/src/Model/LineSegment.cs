using System;
using System.Windows;

namespace Chartplanner.Model
{
    /// <summary>
    /// Straight segment with cached bounding box, used for separating-axis tests against segments
    /// and rectangles.
    /// </summary>
    internal struct LineSegment
    {
        System.Windows.Point _startPoint;
        System.Windows.Point _endPoint;

        System.Windows.Rect _bounds;


        [System.Diagnostics.DebuggerStepThrough]
        public LineSegment(Point startPoint, Point endPoint)
        {
            _startPoint = startPoint;
            _endPoint = endPoint;

            // Rect normalises the two points, so bounds are correct whatever the point order.
            _bounds = new Rect(startPoint, endPoint);
        }


        public Point StartPoint
        {
            get
            {
                return _startPoint;
            }
        }


        public Point EndPoint
        {
            get
            {
                return _endPoint;
            }
        }

        //
        // Separation Axes: {(1,0), (0,1), (Qy-Qx, Qx-Qy), (Sy-Sx, Sx-Sy)}
        //
        public bool IntersectsWith(LineSegment lineSegment)
        {
            //
            // Fast bounding box test
            //
            if (!_bounds.IntersectsWith(lineSegment._bounds))
            {
                // projections of P and Q don't overlap on x- or y-axis,
                // can't intersect
                return false;
            }

            //
            // Projections of shape P and Q overlap on both x- and y-axes.
            // Check whether Q is entirely on one side of P. If so then
            // P and Q do not intersect.
            //
            Vector perpToP = new Vector(_startPoint.Y - _endPoint.Y, _endPoint.X - _startPoint.X);
            // Projects onto the normal of P; all points of P share this value, so one endpoint is
            // enough.
            double projPStart = ProjectToAxis(perpToP, _startPoint);
            Bounds bounds = ProjectToAxis(perpToP, lineSegment);

            // If P's line value lies outside Q's projected interval, Q is wholly on one side of P.
            // Touching counts as intersecting.
            if (projPStart < bounds.LowerBound || projPStart > bounds.UpperBound)
            {
                // entirely on one side or the other of P, can't intersect
                return false;
            }

            //
            // If Q is on both sides of P then check whether P is entirely
            // on one side of Q. If so then P and Q do not intersect.
            //
            Vector perpToQ = new Vector(lineSegment._startPoint.Y - lineSegment._endPoint.Y, lineSegment._endPoint.X - lineSegment._startPoint.X);
            double projQStart = ProjectToAxis(perpToQ, lineSegment._startPoint);
            bounds = ProjectToAxis(perpToQ, this);

            if (projQStart < bounds.LowerBound || projQStart > bounds.UpperBound)
            {
                // entirely on one side or the other of Q, can't intersect
                return false;
            }

            //
            // Line segments intersect.
            //
            return true;
        }


        /// <summary>
        /// Separating-axis test of the segment against an axis-aligned rectangle.
        /// </summary>
        public bool IntersectsWith(Rect rect)
        {
            //
            // Fast bounding box test
            //
            if (!_bounds.IntersectsWith(rect))
            {
                return false;
            }

            //
            // Check if the line segment is contained in the rect. There's
            // no need to further test for intersections.
            //
            if ((_bounds.Left >= rect.Left && _bounds.Right <= rect.Right) ||
                (_bounds.Top >= rect.Top && _bounds.Bottom <= rect.Bottom))
            {
                return true;
            }

            //
            // Test whether the rect is entirely on one side of the line segment.
            // If so, the line segment and rect do not intersect.
            //
            // Right hand vector perpendicular to the line segment.
            //
            Vector seg = _endPoint - _startPoint;
            // Normal of the segment; every point on the segment projects to the same value on it.
            Vector perp = new Vector(-seg.Y, seg.X);

            // Distance of start point of line segment along perpendicular.
            double projStart = ProjectToAxis(perp, _startPoint);

            // Distance of rect projected along perpendicular.
            var rectBounds = ProjectToAxis(perp, rect);

            if (projStart < rectBounds.LowerBound || projStart > rectBounds.UpperBound)
            {
                // Rect is entirely on one side or the other of the line,
                // can't intersect.
                return false;
            }

            //
            // Test whether the rect overlaps the line segment. Project both
            // line segment and rect onto the line segment. The interval
            // projections of the line and the rect onto the segment must overlap.
            //
            // Distance of the line segment along the segment's axes.
            var segmentBounds = new Bounds(ProjectToAxis(seg, _startPoint));
            // Segment interval along its own direction, for the final overlap check.
            segmentBounds.Union(ProjectToAxis(seg, _endPoint));

            // Distance of the rect along the segment's axes.
            rectBounds = ProjectToAxis(seg, rect);

            if (segmentBounds.LowerBound > rectBounds.UpperBound ||
                segmentBounds.UpperBound < rectBounds.LowerBound)
            {
                return false;
            }

            return true;

        }


        /// <summary>
        /// A linear projection of a rectangle has its extremes at the corners, so the four corners
        /// give the full interval.
        /// </summary>
        static Bounds ProjectToAxis(Vector axis, Rect rect)
        {
            Bounds bounds;

            double x1 = axis.X * rect.Left;
            double x2 = axis.X * rect.Right;
            double y1 = axis.Y * rect.Top;
            double y2 = axis.Y * rect.Bottom;

            bounds = new Bounds(x1 + y1);
            bounds.Union(x2 + y1);
            bounds.Union(x1 + y2);
            bounds.Union(x2 + y2);

            return bounds;
        }


        static Bounds ProjectToAxis(Vector axis, LineSegment lineSegment)
        {
            Bounds bounds;

            bounds = new Bounds(axis.X * lineSegment._startPoint.X + axis.Y * lineSegment._startPoint.Y);
            bounds.Union(axis.X * lineSegment._endPoint.X + axis.Y * lineSegment._endPoint.Y);

            return bounds;
        }


        static double ProjectToAxis(Vector axis, Point point)
        {
            return axis.X * point.X + axis.Y * point.Y;
        }


        /// <summary>
        /// Closed interval of projected values; Union widens it to include a value.
        /// </summary>
        struct Bounds
        {
            public Bounds(double value)
            {
                LowerBound = value;
                UpperBound = value;
            }


            public Bounds(double lowerBound, double upperBound)
            {
                LowerBound = lowerBound;
                UpperBound = upperBound;
            }
            
            
            public bool IsEmpty
            {
                get
                {
                    // Empty means the inverted infinite interval from Empty, so the first Union
                    // sets both ends.
                    return LowerBound == double.PositiveInfinity && UpperBound == double.NegativeInfinity;
                }
            }


            public double LowerBound { get; private set; }


            public double UpperBound { get; private set; }


            public void Union(double value)
            {
                if (LowerBound > value)
                {
                    LowerBound = value;
                }

                if (UpperBound < value)
                {
                    UpperBound = value;
                }
            }


            public static Bounds Empty
            {
                get
                {
                    return new Bounds(Double.PositiveInfinity, Double.NegativeInfinity);
                }
            }
        }
    }
} 
