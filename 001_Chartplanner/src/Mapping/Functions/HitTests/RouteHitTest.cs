/*
 * Hit-tests a route's waypoint and leg visuals against a WPF geometry in projected map
 * coordinates, using PointHitTest for vertices and LineSegmentHitTest for the straight pieces
 * between them. LegHitTests and WaypointHitTests collect the matching visuals into a list.
 * HitTests only reports whether any part of the route is hit and stops at the first match. A leg
 * piece that reaches past projected X 0 or 1 is also tested as a copy shifted one unit the other
 * way, so a leg drawn across that edge can still be hit from the other side.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ChartplannerMapping.Visuals;
using Chartplanner.Model;
using LineSegment = Chartplanner.Model.LineSegment;

namespace Chartplanner.Mapping.Functions.HitTests
{
    public static class RouteHitTest
    {
        /// <summary>
        /// Each leg visual is added at most once, because the first hit of any kind breaks out of
        /// that leg's loop. The result is true when at least one leg was added.
        /// </summary>
        internal static bool LegHitTests(Geometry geometry, ContainerVisual legVisuals, out List<RouteVisual> routeVisualHit)
        {
            routeVisualHit = new List<RouteVisual>();

            // Cast throws InvalidCastException if the container holds any child that is not a
            // LegVisual.
            foreach (var legVisual in legVisuals.Children.Cast<LegVisual>())
            {
                var points = legVisual.ProjectedPoints;
                var lastPoint = points[0];

                // The loop walks consecutive pairs of projected points, so a leg with a single
                // point runs no test at all.
                for (int i = 1, pointsCount = points.Count; i < pointsCount; i++)
                {
                    var point = points[i];

                    // Only the start of each pair is point-tested, so the final point of a leg is
                    // reached only through the segment test.
                    if (PointHitTest.HitTest(geometry, lastPoint))
                    {
                        routeVisualHit.Add(legVisual);
                        break;
                    }

                    if (LineSegmentHitTest.HitTest(geometry, new LineSegment(lastPoint, point)))
                    {
                        routeVisualHit.Add(legVisual);
                        break;
                    }

                    // A pair with a vertex left of X 0 is tested again shifted by +1; otherwise a
                    // pair with a vertex right of X 1 is shifted by -1. Example: (-0.1, y) to
                    // (0.2, y) is retried as (0.9, y) to (1.2, y).
                    if (lastPoint.X < 0 || point.X < 0)
                    {
                        var lastPointSubPoint = new Point(lastPoint.X + 1, lastPoint.Y);
                        var pointSubPoint = new Point(point.X + 1, point.Y);
                        var lineSegment = new LineSegment(lastPointSubPoint, pointSubPoint);

                        if (LineSegmentHitTest.HitTest(geometry, lineSegment))
                        {
                            routeVisualHit.Add(legVisual);
                            break;
                        }
                    }
                    else if (lastPoint.X > 1 || point.X > 1)
                    {
                        var pointLastSubPoint = new Point(lastPoint.X - 1, lastPoint.Y);
                        var pointSubPoint = new Point(point.X - 1, point.Y);

                        if (LineSegmentHitTest.HitTest(geometry, new LineSegment(pointLastSubPoint, pointSubPoint)))
                        {
                            routeVisualHit.Add(legVisual);
                            break;
                        }
                    }

                    lastPoint = point;
                }
            }

            return routeVisualHit.Any();
        }

        /// <summary>
        /// Collects every waypoint whose projected point passes PointHitTest, with no early exit,
        /// so several overlapping waypoints can all be returned.
        /// </summary>
        internal static bool WaypointHitTests(Geometry geometry, ContainerVisual waypointVisuals, out List<RouteVisual> hittedRouteVisual)
        {
            hittedRouteVisual = new List<RouteVisual>();

            // An empty container returns false with an empty, non-null list.
            if (waypointVisuals.Children.Count == 0)
            {
                return false;
            }

            foreach (var waypointVisual in waypointVisuals.Children.Cast<WaypointVisual>())
            {
                var point = waypointVisual.ProjectedPoint;

                if (PointHitTest.HitTest(geometry, point))
                {
                    hittedRouteVisual.Add(waypointVisual);
                }
            }

            return hittedRouteVisual.Any();
        }

        /// <summary>
        /// Returns on the first hit. Only the first waypoint is point-tested, and legs are tested
        /// by their segments alone, including the shifted copies.
        /// </summary>
        internal static bool HitTests(Geometry geometry, ContainerVisual waypointVisuals, ContainerVisual legVisuals)
        {
            if (waypointVisuals.Children.Count == 0)
            {
                return false;
            }

            // The first child must be a WaypointVisual or the cast throws.
            var point = ((WaypointVisual) waypointVisuals.Children[0]).ProjectedPoint;

            if (PointHitTest.HitTest(geometry, point))
            {
                return true;
            }

            foreach (var legVisual in legVisuals.Children.Cast<LegVisual>())
            {
                var points = legVisual.ProjectedPoints;
                var lastPoint = points[0];
                for (int i = 1, pointsCount = points.Count; i < pointsCount; i++)
                {
                    var point1 = points[i];
                    var lineSegment = new LineSegment(lastPoint, point1);

                    if (LineSegmentHitTest.HitTest(geometry, lineSegment))
                    {
                        return true;
                    }


                    if (lastPoint.X < 0 || point1.X < 0)
                    {
                        var lastPointSubPoint = new Point(lastPoint.X + 1, lastPoint.Y);
                        var pointSubPoint = new Point(point1.X + 1, point1.Y);
                        var lineSegment1 = new LineSegment(lastPointSubPoint, pointSubPoint);

                        if (LineSegmentHitTest.HitTest(geometry, lineSegment1))
                        {
                            return true;
                        }
                    }
                    else if (lastPoint.X > 1 || point1.X > 1)
                    {
                        var lastPointSubPoint = new Point(lastPoint.X - 1, lastPoint.Y);
                        var pointSubPoint = new Point(point1.X - 1, point1.Y);

                        var subLineSegment = new LineSegment(lastPointSubPoint, pointSubPoint);
                        if (LineSegmentHitTest.HitTest(geometry, subLineSegment))
                        {
                           return true;
                        }
                    }

                    lastPoint = point1;
                }
            }

            return false;
        }
    }
}
