using System;
using System.Windows;

namespace Chartplanner.Mapping.Calculators.Models
{
	/// <summary>
	/// Represents a line defined by two points.
	/// </summary>
	public class Line
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class with the specified points.
		/// </summary>
		/// <param name="a">The first point defining the line.</param>
		/// <param name="b">The second point defining the line.</param>
		public Line(Point a, Point b)
		{
			this.A = a;
			this.B = b;

			// A vertical line keeps a null slope and intercept; users must check IsVertical before
			// using them.
			if (!IsVertical)
			{
				// Slope = (y2 - y1) / (x2 - x1)
				this.Slope = (b.Y - a.Y) / (b.X - a.X);

				// Calculate yIntercept = y1 - slope * x1
				double yPoint = a.Y;
				double? xSlopeComponent = Slope * a.X;
				this.YIntercept = yPoint - xSlopeComponent;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class with the specified slope and y-intercept.
		/// </summary>
		/// <param name="slope">The slope of the line.</param>
		/// <param name="yIntercept">The y-intercept of the line.</param>
		public Line(double slope, double yIntercept)
		{
			this.Slope = slope;
			this.YIntercept = yIntercept;

			// Calculate bogus points for the line with the specified slope and y-intercept
			A = new Point(0, yIntercept);
			B = new Point(1, slope + yIntercept);
		}

		/// <summary>
		/// Gets the first point defining the line.
		/// </summary>
		public Point A { get; }

		/// <summary>
		/// Gets the second point defining the line.
		/// </summary>
		public Point B { get; }

		/// <summary>
		/// Gets a value indicating whether the line is vertical. Meaning the x-values between point A and B are the same and thus have no real slope.
		/// </summary>
		public bool IsVertical => A.X == B.X;

		/// <summary>
		/// Gets a value indicating whether the line is horizontal. Meaning the y-values between point A and B are the same.
		/// </summary>
		public bool IsHorizontal => A.Y == B.Y;

		/// <summary>
		/// Gets the slope of the line.
		/// </summary>
		public double? Slope { get; }

		/// <summary>
		/// Gets the y-intercept of the line.
		/// </summary>
		public double? YIntercept { get; }

		/// <summary>
		/// Calculates the y-value of the line at the specified x-value.
		/// </summary>
		/// <param name="x">The x-value.</param>
		/// <returns>The y-value of the line at the specified x-value.</returns>
		public double CalculateY(double x)
		{
			if (!IsVertical)
			{
				// Example: slope 2 and intercept 1 at x = 3 give y = 7.
				return (double)(Slope * x + YIntercept)!;
			}
			else
			{
				throw new InvalidOperationException("Cannot calculate Y for a vertical line.");
			}
		}

		/// <summary>
		/// Calculates the x-value of the line at the specified y-value.
		/// </summary>
		/// <param name="y">The y-value.</param>
		/// <returns>The x-value of the line at the specified y-value.</returns>
		public double CalculateX(double y)
		{
			if (!IsHorizontal)
			{
				// A vertical line returns its constant x for any y.
				return IsVertical? A.X : ((double)((y - YIntercept) / Slope)!);
			}
			else
			{
				throw new InvalidOperationException("Cannot calculate X for a horizontal line.");
			}
		}
	}
}
