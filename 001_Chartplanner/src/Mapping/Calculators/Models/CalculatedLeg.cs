using System.Windows;
using Chartplanner.Model;

namespace Chartplanner.Mapping.Calculators.Models
{
	/// <summary>
	/// Represents a calculated leg with associated information.
	/// </summary>
	public class CalculatedLeg
	{
		/// <summary>
		/// Gets or sets the turn waypoint of the leg.
		/// </summary>
		public IWaypoint? TurnWaypoint { get; set; }

		/// <summary>
		/// Gets or sets the original leg.
		/// </summary>
		public Leg? Leg { get; set; }

		/// <summary>
		/// Gets or sets the route points for the calculated leg.
		/// </summary>
		public LegPoints Route { get; set; } = new LegPoints();

		/// <summary>
		/// Gets or sets the XTD (Cross Track Distance) for the port side.
		/// </summary>
		public LegPoints PortsideXtd { get; set; } = new LegPoints();

		/// <summary>
		/// Gets or sets the XTD (Cross Track Distance) for the starboard side.
		/// </summary>
		public LegPoints StarboardXtd { get; set; } = new LegPoints();

		/// <summary>
		/// Gets or sets a value indicating whether the leg turn is a left turn.
		/// </summary>
		public bool IsLeftTurn { get; set; }

		/// <summary>
		/// Gets or sets the turn angle of the leg.
		/// </summary>
		public double TurnAngle { get; set; }
	}
}
