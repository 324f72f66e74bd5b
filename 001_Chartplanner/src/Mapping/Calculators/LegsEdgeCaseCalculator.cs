/*
 * Adjusts the portside and starboard XTD outlines of an ordered list of legs in place, so turns
 * and short legs do not make the outlines overshoot or cross. FixEdgeCases walks the legs in order
 * and checks each leg against the next leg, against the previous and next legs together, and
 * against the leg two ahead, moving shared start, turn and end points. It then stores the previous
 * leg's end point on the current leg. The helpers share one bounding-box test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Model;

namespace Chartplanner.Mapping.Calculators
{
	internal static class LegsEdgeCaseCalculator
	{
		public static void FixEdgeCases(List<CalculatedLeg> calculatedLegs, double scale)
		{
			// Order matters: start points of legs i+1 and i+2 changed in this pass are read again
			// when those legs become current.
			for (var i = 0; i < calculatedLegs.Count; i++)
			{
				CalculatedLeg? previousLeg = i > 0 ? calculatedLegs[i - 1] : null;
				CalculatedLeg currentLeg = calculatedLegs[i];

				// Check edge case for legs directly after each other
				if (i < calculatedLegs.Count - 1)
				{
					// Only 2 legs (with 1 common waypoint in between) can cause an edge case
					// Everything after will be calculated from the edge case removal point
					CalculatedLeg nextLeg = calculatedLegs[i + 1];
					FixEdgeCase(currentLeg.PortsideXtd, nextLeg.PortsideXtd);
					FixEdgeCase(currentLeg.StarboardXtd, nextLeg.StarboardXtd);

					// Only the side matching the turn direction is checked: portside for a left
					// turn, starboard otherwise. The first leg has no previous leg and is skipped.
					if (previousLeg != null)
					{
						// Check for double turn issues
						if (currentLeg.IsLeftTurn)
						{
							// GetScaledXtd computes scale * xtd / 21600, so scale 43200 and an XTD
							// of 0.5 give 1.0.
							double nextLegXtd = XtdCalculator.GetScaledXtd((double)nextLeg.Leg.PortsideXtd, scale);
							FixDoubleTurnIssue(previousLeg.PortsideXtd, currentLeg.PortsideXtd, nextLeg.PortsideXtd, nextLeg.Route, nextLegXtd);
						}
						else
						{
							double nextLegXtd = XtdCalculator.GetScaledXtd((double)nextLeg.Leg.StarboardXtd, scale);
							FixDoubleTurnIssue(previousLeg.StarboardXtd, currentLeg.StarboardXtd, nextLeg.StarboardXtd, nextLeg.Route, nextLegXtd);
						}
					}
				}

				// Check edge case for legs with one leg in between that could cause a potential edge case
				if (i < calculatedLegs.Count - 2)
				{
					CalculatedLeg middleLeg = calculatedLegs[i + 1];
					CalculatedLeg otherLeg = calculatedLegs[i + 2];
					FixMultiLegEdgeCase(currentLeg.PortsideXtd, middleLeg.PortsideXtd, otherLeg.PortsideXtd, currentLeg.IsLeftTurn);
					FixMultiLegEdgeCase(currentLeg.StarboardXtd, middleLeg.StarboardXtd, otherLeg.StarboardXtd, currentLeg.IsLeftTurn);
				}

				// Calculated and adjust turn points that require smoothing across legs
				if (previousLeg != null)
				{
					// This runs after the fixes above, so an end point moved in this or an earlier
					// pass is what gets stored.
					Point previousPortEndPoint = previousLeg.PortsideXtd.EndPoint;
					Point previousStarboardEndPoint = previousLeg.StarboardXtd.EndPoint;

					// Make sure the previous end point is in the same scaled frame calculation as the current start point
					previousPortEndPoint = LegsCalculator.PlaceInSameFrame(previousPortEndPoint, currentLeg.PortsideXtd.StartPoint, scale);
					previousStarboardEndPoint = LegsCalculator.PlaceInSameFrame(previousStarboardEndPoint, currentLeg.StarboardXtd.StartPoint, scale);

					currentLeg.PortsideXtd.PreviousEndPoint = previousPortEndPoint;
					currentLeg.StarboardXtd.PreviousEndPoint = previousStarboardEndPoint;
				}
			}
		}

		/// <summary>
		/// A negative radius marks a turn that cannot be drawn. The line into the turn point is
		/// crossed with the next leg's first segment. If the crossing lies within the first line's
		/// span, both legs meet there; otherwise the leg ends at its turn point. TurnPoint must be
		/// set whenever TurnRadius is negative.
		/// </summary>
		private static void FixEdgeCase(LegPoints legPoints, LegPoints nextLegPoints)
		{
			// Try to fix edge cases
			if (legPoints.TurnRadius < 0)
			{
				Point start = legPoints.IntermediatePoints.Count > 0 ? legPoints.IntermediatePoints.Last() : legPoints.StartPoint;
				Point secondToLast = nextLegPoints.StartPoint;
				Point end = nextLegPoints.IntermediatePoints.Count > 0 ? nextLegPoints.IntermediatePoints[0] : GetNextPoint(nextLegPoints);

				Line firstLine = new Line(start, (Point)legPoints.TurnPoint!);
				Line secondLine = new Line(secondToLast, end);

				Point? intersectionPoint = PointCalculator.CalculateIntersectionPoint(firstLine, secondLine);
				if (IsXtdIntersectionPointOnXtdLine(start, (Point)legPoints.TurnPoint, intersectionPoint))
				{
					// Edge case
					legPoints.TurnPoint = null;
					legPoints.EndPoint = (Point)intersectionPoint!;
					nextLegPoints.StartPoint = (Point)intersectionPoint!;
				}
				else
				{
					legPoints.EndPoint = (Point)legPoints.TurnPoint!;
					legPoints.TurnPoint = null;
				}
			}
		}

		/// <summary>
		/// Builds the turn arc from the turn point to the end point, reversed for right turns
		/// because CirclePart runs from its first angle to its second. A crossing of the circle
		/// with the other leg's first segment that lies strictly inside the arc cuts the turn there
		/// and collapses the middle leg to that point. If there are two such crossings, the later
		/// one wins. Equal angles make CirclePart throw ArgumentException.
		/// </summary>
		public static void FixMultiLegEdgeCase(LegPoints legPoints, LegPoints middleLegPoints, LegPoints otherLegPoints, bool isLeftTurn)
		{
			Point start = otherLegPoints.StartPoint;
			Point end = otherLegPoints.IntermediatePoints.Count > 0 ? otherLegPoints.IntermediatePoints[0] : GetNextPoint(otherLegPoints);
			Line secondLine = new Line(start, end);

			if (legPoints.TurnPoint != null)
			{
				Circle circle = new Circle(Circle.CalculateCenter(legPoints.TurnPoint!.Value, legPoints.EndPoint, legPoints.TurnRadius, isLeftTurn), legPoints.TurnRadius);
				double angleStart = circle.CalculateCirclePointAngle((Point)legPoints.TurnPoint);
				double angleEnd = circle.CalculateCirclePointAngle(legPoints.EndPoint);
				CirclePart circlePart = isLeftTurn ? new CirclePart(angleStart, angleEnd, circle) : new CirclePart(angleEnd, angleStart, circle);

				List<Point> intersectionPoints = PointCalculator.CalculateIntersectionPoints(circle, secondLine);

				foreach (Point intersectionPoint in intersectionPoints)
				{
					double angle = circle.CalculateCirclePointAngle(intersectionPoint);
					if (IsXtdIntersectionPointOnXtdLine(start, end, intersectionPoint) && circlePart.ContainsAngle(angle))
					{
						// Edge case
						legPoints.EndPoint = intersectionPoint;
						otherLegPoints.StartPoint = intersectionPoint;
						middleLegPoints.StartPoint = intersectionPoint;
						middleLegPoints.TurnPoint = intersectionPoint;
						middleLegPoints.EndPoint = intersectionPoint;
					}
				}
			}
		}

		/// <summary>
		/// When the previous XTD corner lies inside the next leg's corridor, the previous and next
		/// XTD first segments are extended to their crossing, and all three legs are joined at that
		/// point.
		/// </summary>
		private static void FixDoubleTurnIssue(LegPoints previousXtdLegPoints, LegPoints currentXtdLegPoints, LegPoints nextXtdLegPoints, LegPoints nextRouteLegPoints, double scaledNextLegXtd)
		{
			if (IsOnNextRoutePart())
			{
				Line xtdOnXtdLine = new Line(previousXtdLegPoints.StartPoint, GetNextPoint(previousXtdLegPoints));
				Line secondXtdOnXtdLine = new Line(nextXtdLegPoints.StartPoint, GetNextPoint(nextXtdLegPoints));

				// The two lines must not be parallel: equal slopes make CalculateIntersectionPoint
				// return null, and casting null throws InvalidOperationException.
				Point intersectionPoint = (Point)PointCalculator.CalculateIntersectionPoint(xtdOnXtdLine, secondXtdOnXtdLine)!;

				// Fix edge case
				previousXtdLegPoints.TurnPoint = null;
				previousXtdLegPoints.EndPoint = intersectionPoint;

				currentXtdLegPoints.StartPoint = intersectionPoint;
				currentXtdLegPoints.TurnPoint = null;
				currentXtdLegPoints.EndPoint = intersectionPoint;

				nextXtdLegPoints.StartPoint = intersectionPoint;
			}

			// True when the point's perpendicular foot on the next route leg's first segment lies
			// within that segment and is closer than scaledNextLegXtd.
			bool IsOnNextRoutePart()
			{
				Point xtdOnXtdLinePoint = GetNextPoint(previousXtdLegPoints);
				Point closestPointOnLeg = GetClosestPointOnLeg(xtdOnXtdLinePoint, nextRouteLegPoints);
				return IsOnRoutePart(closestPointOnLeg, nextRouteLegPoints) && PointCalculator.CalculateDistance(xtdOnXtdLinePoint, closestPointOnLeg) < scaledNextLegXtd;
			}
		}

		/// <summary>
		/// Returns the point following StartPoint: the first intermediate point, else the turn
		/// point, else the end point.
		/// </summary>
		private static Point GetNextPoint(LegPoints legPoints)
		{
			return legPoints.IntermediatePoints.Count > 0 ? legPoints.IntermediatePoints[0] : (legPoints.TurnPoint ?? legPoints.EndPoint);
		}

		/// <summary>
		/// Projects point perpendicularly onto the leg's first segment. For example, a leg from
		/// (0,0) to (2,2) and the point (2,0) give the perpendicular y = -x + 2 and the foot (1,1).
		/// </summary>
		private static Point GetClosestPointOnLeg(Point point, LegPoints legPoints)
		{
			Line line = new Line(legPoints.StartPoint, GetNextPoint(legPoints));
			double slope;
			double yIntercept;

			if (line.Slope == 0)
			{
				// Perpendicular line
				return new Point(point.X, legPoints.StartPoint.Y);
			}

			// A vertical leg has no slope, so slope 0 gives a horizontal line through point, which
			// crosses the leg at (leg X, point.Y).
			slope = line.Slope == null ? 0 : -1 / (double)line.Slope;
			yIntercept = point.Y - slope * point.X;

			Line perpendicularLine = new Line(slope, yIntercept);
			return (Point)PointCalculator.CalculateIntersectionPoint(line, perpendicularLine)!;
		}

		private static bool IsOnRoutePart(Point point, LegPoints legPoints)
		{
			return IsXtdIntersectionPointOnXtdLine(legPoints.StartPoint, GetNextPoint(legPoints), point);
		}

		/// <summary>
		/// An inclusive bounding-box test, not a collinearity test: with corners (0,0) and (4,2),
		/// (2,1) passes, while (5,1), (1,3) and null fail. Every caller passes a point already on
		/// the line through the corners, so passing means lying on that segment.
		/// </summary>
		private static bool IsXtdIntersectionPointOnXtdLine(Point previousLegSecondToLastXtdPoint, Point xtdTurnStartPoint, Point? xtdIntersectionPoint)
		{
			List<Point> points = new List<Point> { xtdTurnStartPoint, previousLegSecondToLastXtdPoint };
			double minX = points.Min(x => x.X);
			double maxX = points.Max(x => x.X);
			double minY = points.Min(x => x.Y);
			double maxY = points.Max(x => x.Y);

			if (xtdIntersectionPoint != null && minX <= xtdIntersectionPoint.Value.X && xtdIntersectionPoint.Value.X <= maxX)
			{
				if (minY <= xtdIntersectionPoint.Value.Y && xtdIntersectionPoint.Value.Y <= maxY)
				{
					// The line from the intersection point to the start point of the xtd turn intersects with the line from the second to last point of the xtd turn.
					// This should not be allowed so try to calculate new points without a turn for the given leg.
					return true;
				}
			}

			return false;
		}
	}
}
