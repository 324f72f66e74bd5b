using System;
using System.Windows;
using static System.Math;

namespace Chartplanner.Mapping.Calculators.Models
{
	/// <summary>
	/// Represents a section of a line defined by two points.
	/// </summary>
	public class LinePart
	{
		private readonly double _minX;
		private readonly double _maxX;
		private readonly double _minY;
		private readonly double _maxY;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinePart"/> class with the specified points.
		/// </summary>
		/// <param name="a">The first point defining the line.</param>
		/// <param name="b">The second point defining the line.</param>
		public LinePart(Point a, Point b)
		{
			this.A = a;
			this.B = b;
			this.Line = new Line(a, b);

			// Assign preset variables for how min and max X/Y values is calculated between the points
			_minX = Min(A.X, B.X);
			_maxX = Max(A.X, B.X);
			_minY = Min(A.Y, B.Y);
			_maxY = Max(A.Y, B.Y);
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
		/// Gets the line of the line part.
		/// </summary>
		public Line Line { get; }

		/// <summary>
		/// Determines whether a point is on the line section.
		/// </summary>
		/// <param name="point">The point to check.</param>
		/// <returns>True if the point is on the line section; otherwise, false.</returns>
		public bool IsPointOnSegment(Point point)
		{
			// A vertical segment checks only y, because the point is taken to share the line's x.
			if (this.Line.IsVertical)
			{
				// Check if the point is within the segment's y-range
				return _minY <= point.Y && point.Y <= _maxY;
			}
			else if (!(_minX <= point.X && point.X <= _maxX))
			{
				return false;
			}

			// Check if the point lies on the line passed through the segment with the given point X value
			return point.Y == this.Line.CalculateY(point.X);
		}
	}
}
