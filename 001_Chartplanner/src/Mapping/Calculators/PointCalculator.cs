using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Chartplanner.Mapping.Calculators.Models;
using static System.Math;

namespace Chartplanner.Mapping.Calculators
{
	/// <summary>
	/// Provides methods for performing calculations related to lines.
	/// </summary>
	public static class PointCalculator
	{
		/// <summary>
		/// Calculates the intersection point of two lines.
		/// </summary>
		/// <param name="line1">The first line.</param>
		/// <param name="line2">The second line.</param>
		/// <returns>The intersection point of the two lines, or null if the lines are parallel.</returns>
		public static Point? CalculateIntersectionPoint(Line line1, Line line2)
		{
			// Two vertical lines both have a null slope and compare equal, so they also return
			// null here.
			if (line1.Slope == line2.Slope)
			{
				// If the slopes are the same, the lines are either parallel or identical, and they don't have a unique intersection point.
				return null;
			}

			// Vertical and horizontal lines are handled directly, because a vertical line has no
			// slope or intercept to use in the general formula.
			double? x = line1.IsVertical ? line1.A.X : line2.IsVertical ? line2.A.X : (double?)null;
			double? y = line1.IsHorizontal ? line1.A.Y : line2.IsHorizontal ? line2.A.Y : (double?)null;

			if (x != null && y != null)
			{
				return new Point((double)x, (double)y);
			}

			if (x != null)
			{
				Line lineWithY = line1.IsVertical ? line2 : line1;
				y = lineWithY.CalculateY((double)x);
				return new Point((double)x, (double)y);
			}

			if (y != null)
			{
				Line lineWithX = line1.IsHorizontal ? line2 : line1;
				x = lineWithX.CalculateX((double)y);
				return new Point((double)x, (double)y);
			}

			// Rewrite equations to y = slope * x + y-intercept => slope * x - y = -y-Intercept
			// Then use Cramer's rule to get the solution for a system of two linear equations with the form:
			// (a*x + b*y = c)
			// (d*x + e*y = f)
			// x = (c * e - b * f) / (a * e - b * d)
			// y = (a * f - c * d) / (a * e - b * d)

			double interceptDifference = (line2.YIntercept - line1.YIntercept) ?? 0;
			// Both slopes are known to be non-null here, so the zero fallback is never used.
			// Example: y = 2x + 1 and y = -x + 4 give x = (4 - 1) / (2 + 1) = 1, y = 3.
			double slopeDifference = (line1.Slope - line2.Slope) ?? 0;

			// It is not possible for the x parameter to be a null value because slopes are guaranteed to be unequal
			x = interceptDifference / slopeDifference;
			y = line1.CalculateY((double)x);
			return new Point((double)x, (double)y);
		}

		/// <summary>
		/// Calculates the intersection points of a circle and a line segment.
		/// </summary>
		/// <param name="circle">The circle.</param>
		/// <param name="lineSegment">The line segment.</param>
		/// <returns>The list of intersection points of the circle and the line segment.</returns>
		public static List<Point> CalculateIntersectionPoints(Circle circle, LinePart lineSegment)
		{
			// Calculate the intersection points of the circle and the line
			List<Point> intersectionPoints = CalculateIntersectionPoints(circle, lineSegment.Line);

			// Filter the intersection points to check if they are part of the line segment
			List<Point> lineSegmentIntersections = intersectionPoints.Where(x => lineSegment.IsPointOnSegment(x)).ToList();

			return lineSegmentIntersections;
		}

		/// <summary>
		/// Calculates the intersection points of a circle and a line.
		/// </summary>
		/// <param name="circle">The circle.</param>
		/// <param name="line">The line.</param>
		/// <returns>The list of intersection points of the circle and the line.</returns>
		public static List<Point> CalculateIntersectionPoints(Circle circle, Line line)
		{
			// Lines that miss the circle return an empty list, and a tangent line returns one
			// point.
			List<Point> intersectionPoints = new List<Point>();

			if (line.IsVertical)
			{
				double x = line.A.X;
				return circle.CalculateYIntersections(x);
			}

			if (line.IsHorizontal)
			{
				double y = line.A.Y;
				return circle.CalculateXIntersections(y);
			}

			double m = line.Slope!.Value;
			double c = line.YIntercept!.Value;
			double h = circle.Center.X;
			double k = circle.Center.Y;

			// Calculate the coefficients of the quadratic equation
			double a = m * m + 1;
			// Comes from putting y = m*x + c into (x - h)^2 + (y - k)^2 = r^2 and collecting the
			// terms in x.
			double b = 2 * (m * c - m * k - h);
			double cCoefficient = -(circle.Radius * circle.Radius - h * h - (c - k) * (c - k));

			// Calculate the discriminant
			double discriminant = b * b - 4 * a * cCoefficient;

			if (discriminant >= 0)
			{
				if (discriminant == 0)
				{
					// One intersection point (tangent)
					double x = -b / (2 * a);
					double y = line.CalculateY(x);
					Point point = new Point(x, y);
					intersectionPoints.Add(point);
				}
				else
				{
					// Two intersection points (secant)
					double sqrtDiscriminant = Sqrt(discriminant);
					double x1 = (-b + sqrtDiscriminant) / (2 * a);
					double x2 = (-b - sqrtDiscriminant) / (2 * a);
					Point point1 = new Point(x1, line.CalculateY(x1));
					Point point2 = new Point(x2, line.CalculateY(x2));
					intersectionPoints.Add(point1);
					intersectionPoints.Add(point2);
				}
			}

			return intersectionPoints;
		}

		/// <summary>
		/// Calculates the distance between two points.
		/// </summary>
		/// <param name="startWaypoint">The start point.</param>
		/// <param name="waypoint">The end point.</param>
		/// <returns>The distance between the two points.</returns>
		public static double CalculateDistance(Point startWaypoint, Point waypoint)
		{
			double deltaX = waypoint.X - startWaypoint.X;
			double deltaY = waypoint.Y - startWaypoint.Y;
			return Sqrt(deltaX * deltaX + deltaY * deltaY);
		}
	}
}
