using System;

namespace Chartplanner.Mapping.Calculators.Models
{
	/// <summary>
	/// Represents a circle part in a circular motion context.
	/// </summary>
	public class CirclePart
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CirclePart"/> class with the specified start angle, end angle, and circle.
		/// </summary>
		/// <param name="alpha">The start angle.</param>
		/// <param name="beta">The end angle.</param>
		/// <param name="circle">The circle the circle part is a part of.</param>
		public CirclePart(double alpha, double beta, Circle circle)
		{
			// Both angles are stored in the range [0, 2π) so they can be compared directly.
			this.Alpha = NormalizeAngle(alpha);
			this.Beta = NormalizeAngle(beta);
			this.Circle = circle;

			// Equal angles would leave it unclear whether the arc is empty or a full circle.
			if (Alpha == Beta)
			{
				throw new ArgumentException("Circle segment cannot have the same start and end angle.");
			}
		}

		/// <summary>
		/// Gets the start angle of the circle part.
		/// </summary>
		public double Alpha { get; }

		/// <summary>
		/// Gets the end angle of the circle part.
		/// </summary>
		public double Beta { get; }

		/// <summary>
		/// Gets the circle this circlepart is a part of.
		/// </summary>
		public Circle Circle { get; }

		/// <summary>
		/// Determines whether the circle part contains the specified angle.
		/// </summary>
		/// <param name="angle">The angle to check.</param>
		/// <returns>True if the circle part contains the angle; otherwise, false.</returns>
		public bool ContainsAngle(double angle)
		{
			double a = NormalizeAngle(angle);

			// The ends are excluded, so a point exactly at the start or end of the arc does not
			// count.
			if (Alpha < Beta)
			{
				return Alpha < a && a < Beta;
			}

			// Turning away from each other. Circle part encapsulates two sections:
			// 0 - Beta, Alpha - 2PI
			return !(Beta < a && a < Alpha);
		}

		private static double NormalizeAngle(double angle)
		{
			double normalized = angle % (2 * Math.PI);
			if (normalized < 0)
			{
				normalized += 2 * Math.PI;
			}
			return normalized;
		}
	}
}
