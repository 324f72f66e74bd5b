using System;
using System.Collections.Generic;
using System.Windows;
using static System.Math;

namespace Chartplanner.Mapping.Calculators.Models
{
	/// <summary>
	/// Represents a circle with a center point and radius.
	/// </summary>
	public class Circle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Circle"/> class with the specified center point and radius.
		/// </summary>
		/// <param name="center">The center point of the circle.</param>
		/// <param name="radius">The radius of the circle.</param>
		public Circle(Point center, double radius)
		{
			this.Center = center;
			this.Radius = radius;
		}

		/// <summary>
		/// Gets or sets the center point of the circle.
		/// </summary>
		public Point Center { get; set; }

		/// <summary>
		/// Gets or sets the radius of the circle.
		/// </summary>
		public double Radius { get; set; }

		/// <summary>
		/// Calculates the intersection points of the circle with a vertical line at the specified x-coordinate.
		/// </summary>
		/// <param name="x">The x-coordinate of the vertical line.</param>
		/// <returns>The list of intersection points.</returns>
		public List<Point> CalculateYIntersections(double x)
		{
			List<Point> intersections = new List<Point>();

			double discriminant = Radius * Radius - (x - Center.X) * (x - Center.X);

			if (discriminant >= 0)
			{
				if (discriminant == 0)
				{
					// One intersection point (tangent)
					Point tangentPoint = new Point(x, Center.Y);
					intersections.Add(tangentPoint);
				}
				else
				{
					// Two intersection points (secant)
					double deltaY = Sqrt(discriminant);
					Point point1 = new Point(x, Center.Y + deltaY);
					Point point2 = new Point(x, Center.Y - deltaY);
					intersections.Add(point1);
					intersections.Add(point2);
				}
			}

			return intersections;
		}

		/// <summary>
		/// Calculates the intersection points of the circle with a horizontal line at the specified y-coordinate.
		/// </summary>
		/// <param name="y">The y-coordinate of the horizontal line.</param>
		/// <returns>The list of intersection points.</returns>
		public List<Point> CalculateXIntersections(double y)
		{
			List<Point> intersections = new List<Point>();

			double discriminant = Radius * Radius - (y - Center.Y) * (y - Center.Y);

			if (discriminant >= 0)
			{
				if (discriminant == 0)
				{
					// One intersection point (tangent)
					Point tangentPoint = new Point(Center.X, y);
					intersections.Add(tangentPoint);
				}
				else
				{
					// Two intersection points (secant)
					double deltaX = Sqrt(discriminant);
					Point point1 = new Point(Center.X + deltaX, y);
					Point point2 = new Point(Center.X - deltaX, y);
					intersections.Add(point1);
					intersections.Add(point2);
				}
			}

			return intersections;
		}

		/// <summary>
		/// Calculates the angle of a point on the circle with respect to the center of the circle.
		/// </summary>
		/// <param name="pointOnCircle">The point on the circle.</param>
		/// <returns>The angle of the point on the circle.</returns>
		public double CalculateCirclePointAngle(Point pointOnCircle)
		{
			// The y difference is reversed, so angles grow counterclockwise when y increases
			// downward, as on screen.
			return Atan2(Center.Y - pointOnCircle.Y, pointOnCircle.X - Center.X);
		}

		/// <summary>
		/// Calculates the center point of a circle given the start and end points, turn radius, and turn direction.
		/// </summary>
		/// <param name="turnStart">The start point of the turn.</param>
		/// <param name="turnEnd">The end point of the turn.</param>
		/// <param name="turnRadius">The radius of the turn.</param>
		/// <param name="isLeftTurn">A value indicating whether the turn is to the left.</param>
		/// <returns>The center point of the circle.</returns>
		public static Point CalculateCenter(Point turnStart, Point turnEnd, double turnRadius, bool isLeftTurn)
		{
			// Calculate the midpoint between the start and end points
			Point midpoint = new Point(0.5 * (turnStart.X + turnEnd.X), 0.5 * (turnStart.Y + turnEnd.Y));

			// Calculate the distance between the start point and the midpoint
			double halfChord = PointCalculator.CalculateDistance(turnStart, midpoint);

			// Calculate the unit vector from the start point to the midpoint
			Vector midpointVector = new Vector(midpoint.X - turnStart.X, midpoint.Y - turnStart.Y);
			// Assumes the start and end points differ; equal points give a zero vector and a NaN
			// result.
			midpointVector.Normalize();

			// Calculate the distance from the start point to the center point
			double distance = Sqrt(turnRadius * turnRadius - halfChord * halfChord);

			// Calculate the unit vector orthogonal to the midpoint vector
			Vector turnVector = new Vector(-midpointVector.Y, midpointVector.X);

			// Calculate the center point coordinates
			Point possibleCenter1 = new Point(midpoint.X + distance * turnVector.X, midpoint.Y + distance * turnVector.Y); // Add to the midpoint
			// The sign of the cross product of the chord direction and the vector to this center
			// tells which side of the chord the center is on.
			Vector possibleTurnDirection1 = new Vector(possibleCenter1.X - turnStart.X, possibleCenter1.Y - turnStart.Y);

			// Calculate the chirality and check if it matches the turn direction
			bool isCenterLeftFromMidpoint = midpointVector.X * possibleTurnDirection1.Y - midpointVector.Y * possibleTurnDirection1.X < 0; // The circle's center being to the left of the half chord is the same thing as left turn

			// Otherwise the center is mirrored across the chord.
			if (isCenterLeftFromMidpoint == isLeftTurn) // Check if the center is on the correct side
			{
				return possibleCenter1;
			}
			else
			{
				// Subtract the midpoint
				return new Point(midpoint.X - distance * turnVector.X, midpoint.Y - distance * turnVector.Y);
			}
		}
	}
}
