using System;
using System.Windows;
using Chartplanner.Model;

namespace Chartplanner.Mapping.Calculators
{
	/// <summary>
	/// Provides methods for calculating XTD (Cross Track Distance) related values.
	/// </summary>
	public static class XtdCalculator
	{
		/// <summary>
		/// Calculates the XTD point based on the given point and distance.
		/// </summary>
		/// <param name="point">The current point.</param>
		/// <param name="nextPoint">The next point.</param>
		/// <param name="scaledXtd">The scaled XTD.</param>
		/// <returns>The XTD point.</returns>
		public static Point GetXtdPoint(Point point, Point nextPoint, double scaledXtd)
		{
			// Calculate the vector components
			Point directionVector = new Point(nextPoint.X - point.X, nextPoint.Y - point.Y);

			// Calculate the direction's perpendicular vector
			Point perpendicularVector = new Point(-directionVector.Y, directionVector.X);

			// Calculate the magnitude of the perpendicular vector
			double magnitude = Math.Sqrt(perpendicularVector.X * perpendicularVector.X + perpendicularVector.Y * perpendicularVector.Y);

			// When both points are the same, the vector stays zero and the original point is
			// returned.
			if (magnitude > 0) // Check for zero magnitude to avoid division by zero
			{
				// Normalize the perpendicular vector to have a magnitude of 1
				perpendicularVector.X /= magnitude;
				perpendicularVector.Y /= magnitude;
			}

			// Scale the perpendicular vector by the desired distance
			double offsetX = perpendicularVector.X * scaledXtd;
			double offsetY = perpendicularVector.Y * scaledXtd;

			// Adjust the start point by adding the scaled perpendicular vector components
			double adjustedX = point.X + offsetX;
			double adjustedY = point.Y + offsetY;

			return new Point(adjustedX, adjustedY);
		}

		/// <summary>
		/// Calculates the scaled XTD (Cross Track Distance) value.
		/// </summary>
		/// <param name="xtdInNauticalMiles">The XTD value in nautical miles.</param>
		/// <param name="scale">The scale factor.</param>
		/// <returns>The scaled XTD value.</returns>
		public static double GetScaledXtd(double xtdInNauticalMiles, double scale)
		{
			// 21600 is the number of arc minutes in a full circle, one nautical mile for each.
			// Example: scale 43200 with an XTD of 0.5 NM gives 43200 * 0.5 / 21600 = 1.
			return scale * xtdInNauticalMiles / 21600d;
		}
	}
}
