/*
 * Describes one failed turn: its waypoint and turn radius, with a message rebuilt from that radius
 * on every read.
 */
using Chartplanner.Model;

namespace Chartplanner.Mapping.Validators.Models
{
    public class TurnValidationError
    {
        public IWaypoint Waypoint { get; internal set; }

        public double TurnRadius { get; internal set; }

        public string ErrorText => $"The provided turn radius '{TurnRadius}' is too large for the plotted course.";
    }
}
