using System.Collections.Generic;
using System.Windows;
using Chartplanner.Model;

namespace Chartplanner.Mapping.Calculators.Models
{
	/// <summary>
	/// Represents the points of a leg.
	/// </summary>
	public class LegPoints
	{
		/// <summary>
		/// Gets or sets the original waypoint of the leg.
		/// </summary>
		public Point Waypoint { get; set; }

		/// <summary>
		/// Gets or sets the start point of the leg.
		/// </summary>
		public Point StartPoint { get; set; }

		/// <summary>
		/// Gets or sets the turn point of the leg.
		/// </summary>
		public Point? TurnPoint { get; set; }

		/// <summary>
		/// Gets or sets the end point of the leg.
		/// </summary>
		public Point EndPoint { get; set; }

		/// <summary>
		/// Gets or sets the previous end point of the leg. This is only used to calculate the end point in order to graphically smooth out the transition between edge cases. It also ensures previous end point is accurate regarding the current leg's scale.
		/// </summary>
		public Point? PreviousEndPoint { get; set; }

		/// <summary>
		/// Gets or sets the list of any intermediate points of the leg.
		/// </summary>
		public List<Point> IntermediatePoints { get; set; } = new List<Point>();

		/// <summary>
		/// Gets or sets the turn radius of the leg.
		/// </summary>
		public double TurnRadius { get; set; }

		/// <summary>
		/// Gets or sets the calculated turn point of the leg.
		/// </summary>
		public Point? CalculatedTurnPoint { get; set; }
	}
}
