/*
 * Turns a route's legs into drawable geometry in projected map units. For each leg it builds a
 * centre route line and a port and a starboard cross-track line, each with a start point,
 * waypoint, end point and intermediate points, plus a rounded turn when another leg follows. Legs
 * are handled in order because each leg starts where the previous leg's route line ended. Points
 * are projected with MercatorProjection at the given scale and shifted by whole map widths, so a
 * leg that crosses the horizontal wrap edge stays continuous.
 */
using System.Collections.Generic;
using System.Windows;
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Model;
using ChartplannerMapping;

namespace Chartplanner.Mapping.Calculators
{
    static class LegsCalculator
    {
        /// <summary>
        /// Returns one CalculatedLeg per input leg in the same order, so calculatedLegs[i - 1] is
        /// always the previous leg's result; an empty list gives an empty result. Every leg needs
        /// at least two points, since its second and second-to-last points are read.
        /// </summary>
        public static List<CalculatedLeg> CalculateLegPoints(List<Leg> legs, double scale)
        {
            var calculatedLegs = new List<CalculatedLeg>();
            for (var i = 0; i < legs.Count; i++)
            {
                var previousCalculatedLeg = i > 0 ? calculatedLegs[i - 1] : null;
                var calculatedLeg = new CalculatedLeg();
                var leg = legs[i];
                var nextLeg = i < legs.Count - 1 ? legs[i + 1] : null;

                calculatedLeg.Leg = leg;

                #region Extract some values

                // Get the "real" end point and start point
                Point rawEndPoint = GetSecondToLastPoint(leg, scale);
                // The first leg starts at its own first point. Every later leg starts at the
                // previous leg's route end point, which is the tangent point where that leg's turn
                // arc leaves its waypoint, so consecutive legs join without a gap.
                Point rawStartPoint = previousCalculatedLeg != null ? previousCalculatedLeg.Route.EndPoint : GetFirstPoint(leg, scale);

                // Get the waypoint and the first other point
                IWaypoint waypoint = leg.To;
                Point secondPoint = GetSecondPoint(leg, scale);
                Point endPoint = GetLastPoint(leg, scale);

                // Make sure all points are the same magnitude range as the endpoints - get them in the same "frame"
                rawStartPoint = PlaceInSameFrame(rawStartPoint, secondPoint, scale);

                // Get xtd
                double scaledPortsideXtd = XtdCalculator.GetScaledXtd((double)leg.PortsideXtd, scale) * -1; // Make negative!
                double scaledStarboardXtd = XtdCalculator.GetScaledXtd((double)leg.StarboardXtd, scale);

                #endregion

                #region Set each straight line for this leg

                calculatedLeg.TurnWaypoint = waypoint;
                // To

                calculatedLeg.Route.Waypoint = endPoint;
                // Here the reference point lies before the waypoint, whereas at the start point it
                // lies after, so the offsets are negated to land on the same side.
                calculatedLeg.PortsideXtd.Waypoint = XtdCalculator.GetXtdPoint(endPoint, rawEndPoint, -scaledPortsideXtd);
                calculatedLeg.StarboardXtd.Waypoint = XtdCalculator.GetXtdPoint(endPoint, rawEndPoint, -scaledStarboardXtd);

                calculatedLeg.Route.StartPoint = rawStartPoint;
                calculatedLeg.PortsideXtd.StartPoint = XtdCalculator.GetXtdPoint(rawStartPoint, secondPoint, scaledPortsideXtd);
                calculatedLeg.StarboardXtd.StartPoint = XtdCalculator.GetXtdPoint(rawStartPoint, secondPoint, scaledStarboardXtd);

                if (nextLeg == null) // No next leg means that this is the last leg
                {
                    calculatedLeg.Route.EndPoint = endPoint;
                    calculatedLeg.PortsideXtd.EndPoint = calculatedLeg.PortsideXtd.Waypoint;
                    calculatedLeg.StarboardXtd.EndPoint = calculatedLeg.StarboardXtd.Waypoint;
                }
                else
                {
                    // The next leg's second point fixes the course out of this waypoint. It is
                    // moved into this waypoint's frame so the turn angle is measured correctly
                    // across the wrap edge.
                    Point thirdPoint = GetSecondPoint(nextLeg, scale);
                    double turnRadius = (double)waypoint.TurnRadius;
                    // Scales the turn radius linearly with the map scale; for example, a radius of
                    // 2 at scale 10800 becomes 1 map unit.
                    turnRadius = scale * turnRadius / 21600;
                    thirdPoint = PlaceInSameFrame(thirdPoint, endPoint, scale);
                    CalculateTurnPoints(calculatedLeg, rawEndPoint, endPoint, thirdPoint, turnRadius, scaledPortsideXtd, scaledStarboardXtd);
                    calculatedLeg.IsLeftTurn = CalculateIsLeftTurn(rawEndPoint, endPoint, thirdPoint);
                    calculatedLeg.Route.TurnRadius = turnRadius;
                    // The inner line gets a smaller radius and the outer line a larger one. With
                    // radius 10, port offset -2 and starboard offset 3, a left turn gives port 8
                    // and starboard 13, and a right turn gives port 12 and starboard 7.
                    calculatedLeg.PortsideXtd.TurnRadius = calculatedLeg.IsLeftTurn ? turnRadius + scaledPortsideXtd : turnRadius - scaledPortsideXtd;
                    calculatedLeg.StarboardXtd.TurnRadius = calculatedLeg.IsLeftTurn ? turnRadius + scaledStarboardXtd : turnRadius - scaledStarboardXtd;
                }

                #endregion

                #region Calculate all intermediate points

                CalculateIntermediatePoints(scale, calculatedLeg, leg, scaledPortsideXtd, scaledStarboardXtd);

                #endregion
                calculatedLegs.Add(calculatedLeg);
            }
            return calculatedLegs;
        }

        /// <summary>
        /// Shifts X by whole multiples of scale until it lies within half a map width of the
        /// reference and leaves Y alone; a scale of zero returns the point unchanged. At scale 256,
        /// reference X 10 and point X 250 give units 0.039 and 0.977 with equal floors. Their gap
        /// of 0.938 is above 0.5, so the point moves to about -6, just left of the reference across
        /// the wrap.
        /// </summary>
        public static Point PlaceInSameFrame(Point pointToChange, Point referencePoint, double scale)
        {
            if (scale == 0)
                return pointToChange;

            double referenceUnit = referencePoint.X / scale;
            double changingUnit = pointToChange.X / scale;


            double changingFloor = System.Math.Floor(changingUnit);
            double referenceFloor = System.Math.Floor(referenceUnit);

            // Removing the difference in whole units puts both points in the same map copy. For
            // example, X 600 against reference 10 at scale 256 has floors 2 and 0, so 512 is
            // subtracted and 88 is left.
            double diff = changingFloor - referenceFloor;
            changingUnit -= diff;

            // This right here fixed the shifting of the cyan route and yellow xtd line.
            double test = changingUnit - referenceUnit;
            // Within one copy the points can still be almost a full width apart, so stepping one
            // unit when the gap exceeds half a unit picks whichever neighbouring copy is nearer.
            if (test > 0.5)
            {
                changingUnit--;
            }
            else if (test < -0.5)
            {
                changingUnit++;
            }

            return new Point(changingUnit * scale, pointToChange.Y);
        }

        /// <summary>
        /// Rounds the corner at currentWaypoint with an arc of turnRadius. It places the two
        /// tangent points on the incoming and outgoing lines at equal distance from the waypoint,
        /// then offsets them onto the cross-track lines.
        /// </summary>
        private static void CalculateTurnPoints(CalculatedLeg calculatedLeg, Point previousWaypoint, Point currentWaypoint, Point nextWaypoint, double turnRadius, double portsideScaledXtd, double starboardScaledXtd)
        {
            Vector da = NormalizeVector(new Vector(previousWaypoint.X - currentWaypoint.X, previousWaypoint.Y - currentWaypoint.Y));
            Vector db = NormalizeVector(new Vector(nextWaypoint.X - currentWaypoint.X, nextWaypoint.Y - currentWaypoint.Y));

            double cos = da.X * db.X + da.Y * db.Y;
            double rad = System.Math.Acos(cos);
            // rad is the angle between the legs at the waypoint and angle is the course change. A
            // right-angle corner gives both as pi/2 and tan(pi/4) = 1, so each tangent point lies
            // one radius from the waypoint. A straight continuation gives angle 0, which puts the
            // tangent points on the waypoint.
            double angle = System.Math.PI - rad;
            double tangent = turnRadius * System.Math.Tan(angle / 2);

            calculatedLeg.TurnAngle = angle;

            calculatedLeg.Route.TurnPoint = new Point(currentWaypoint.X + da.X * tangent, currentWaypoint.Y + da.Y * tangent);
            // The turn point lies on the incoming leg, so its offsets take the previous waypoint
            // as reference and are negated. The end point lies on the outgoing leg and uses the
            // next waypoint with the offsets unchanged.
            calculatedLeg.PortsideXtd.TurnPoint = XtdCalculator.GetXtdPoint(calculatedLeg.Route.TurnPoint.Value, previousWaypoint, -portsideScaledXtd);
            calculatedLeg.StarboardXtd.TurnPoint = XtdCalculator.GetXtdPoint(calculatedLeg.Route.TurnPoint.Value, previousWaypoint, -starboardScaledXtd);

            calculatedLeg.Route.EndPoint = new Point(currentWaypoint.X + db.X * tangent, currentWaypoint.Y + db.Y * tangent);
            calculatedLeg.PortsideXtd.EndPoint = XtdCalculator.GetXtdPoint(calculatedLeg.Route.EndPoint, nextWaypoint, portsideScaledXtd);
            calculatedLeg.StarboardXtd.EndPoint = XtdCalculator.GetXtdPoint(calculatedLeg.Route.EndPoint, nextWaypoint, starboardScaledXtd);

            calculatedLeg.Route.CalculatedTurnPoint = calculatedLeg.Route.TurnPoint;
            calculatedLeg.PortsideXtd.CalculatedTurnPoint = calculatedLeg.PortsideXtd.TurnPoint;
            calculatedLeg.StarboardXtd.CalculatedTurnPoint = calculatedLeg.StarboardXtd.TurnPoint;
        }

        private static void CalculateIntermediatePoints(double scale, CalculatedLeg calculatedLeg, Leg leg, double portsideScaledXtd, double starboardScaledXtd)
        {
            calculatedLeg.Route.IntermediatePoints = new List<System.Windows.Point>();
            calculatedLeg.PortsideXtd.IntermediatePoints = new List<System.Windows.Point>();
            calculatedLeg.StarboardXtd.IntermediatePoints = new List<System.Windows.Point>();
            // Covers points 1 to Count - 2 and pairs each one with its successor to set the offset
            // direction, so a two-point leg adds nothing.
            for (var j = 1; j < leg.Points.Count - 1; j++)
            {
                Point currentPoint = leg.Points[j];
                Point nextPoint = leg.Points[j + 1];
                Point currentMercator = MercatorProjection.Project(currentPoint, scale);
                Point nextMercator = MercatorProjection.Project(nextPoint, scale);
                Point portsideNew = XtdCalculator.GetXtdPoint(currentMercator, nextMercator, portsideScaledXtd);
                Point starboardNew = XtdCalculator.GetXtdPoint(currentMercator, nextMercator, starboardScaledXtd);
                calculatedLeg.Route.IntermediatePoints.Add(currentMercator);
                calculatedLeg.PortsideXtd.IntermediatePoints.Add(portsideNew);
                calculatedLeg.StarboardXtd.IntermediatePoints.Add(starboardNew);
            }
        }

        /// <summary>
        /// The sign of the 2D cross product of the incoming and outgoing directions decides the
        /// side. Incoming (1, 0) and outgoing (0, -1) give 1 * -1 - 0 * 0 = -1, a left turn. A
        /// straight or reversed course gives 0 and counts as a right turn.
        /// </summary>
        private static bool CalculateIsLeftTurn(Point previousWaypoint, Point currentWaypoint, Point nextWaypoint)
        {
            Vector a = new Vector(currentWaypoint.X - previousWaypoint.X, currentWaypoint.Y - previousWaypoint.Y);
            Vector b = new Vector(nextWaypoint.X - currentWaypoint.X, nextWaypoint.Y - currentWaypoint.Y);
            return a.X * b.Y - a.Y * b.X < 0;
        }

        /// <summary>
        /// Coincident points give a zero-length vector, which comes back as (0, 0) rather than
        /// being divided by zero.
        /// </summary>
        private static Vector NormalizeVector(Vector vector)
        {
            double magnitude = System.Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
            if (magnitude > 0)
                return new Vector(vector.X / magnitude, vector.Y / magnitude);
            return new Vector(0, 0);
        }

        #region Getting points

        private static Point GetFirstPoint(Leg leg, double scale)
        {
            return GetScaledProjectedPoint(leg, 0, scale);
        }

        private static Point GetSecondToLastPoint(Leg leg, double scale)
        {
            return GetScaledProjectedPoint(leg, leg.Points.Count - 2, scale);
        }

        private static Point GetLastPoint(Leg leg, double scale)
        {
            return GetScaledProjectedPoint(leg, leg.Points.Count - 1, scale);
        }

        private static Point GetSecondPoint(Leg leg, double scale)
        {
            return GetScaledProjectedPoint(leg, 1, scale);
        }

        private static Point GetScaledProjectedPoint(Leg leg, int index, double scale)
        {
            return MercatorProjection.Project(leg.Points[index], scale);
        }

        #endregion
    }
}
