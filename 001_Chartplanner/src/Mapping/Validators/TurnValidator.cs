using Chartplanner.Mapping.Calculators;
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.Validators.Models;
using System.Collections.Generic;
using System.Text;

namespace Chartplanner.Mapping.Validators
{
    public class TurnValidator
    {
        public List<TurnValidationError> TurnValidationErrors { get; } = new List<TurnValidationError>();

        public void ValidateTurns(List<CalculatedLeg> calculatedLegs, MappingEventManager mappingEventManager)
        {
            TurnValidationErrors.Clear();
            // The last leg is never validated because it has no following leg. Lists with fewer
            // than two legs yield no errors.
            for (int i = 0; i < calculatedLegs.Count - 1; i++)
            {
                var previousCalculatedLeg = i > 0 ? calculatedLegs[i - 1] : null;
                var calculatedLeg = calculatedLegs[i];
                var nextCalculatedLeg = calculatedLegs[i + 1];

                var previousLegPoints = previousCalculatedLeg?.Route;

                if (!IsTurnValid(previousLegPoints, calculatedLeg.Route, nextCalculatedLeg.Route))
                {
                    TurnValidationErrors.Add(new TurnValidationError
                    {
                        Waypoint = calculatedLeg.TurnWaypoint,
                        TurnRadius = (double)calculatedLeg.TurnWaypoint.TurnRadius
                    });
                }
            }

            // Raised on every validation, even when the errors are unchanged. An empty list yields
            // an empty string.
            mappingEventManager.InvokeTurnValidationErrorsChanged(GetErrorsString());
        }

        /// <summary>
        /// This check is needed to prevent the problem where the route takes a sharp turn and then slowly 
        /// approaches the end turn point, instead of approaching it almost directly.
        /// 
        /// Scenario 1) Check if the distance from the calculated turn point to the leg end waypoint is shorter than from
        /// the route leg start point (or calculated previous turn point if it is not the first waypoint).
        /// 
        /// Scenario 2) Check if the distance from the usual route end point is shorter than from the next 
        /// leg waypoint.
        /// </summary>
        private bool IsTurnValid(LegPoints previousLegPoints, LegPoints legPoints, LegPoints nextLegPoints)
        {
            // After the first leg, distances are measured from where the previous leg actually
            // ended, not from its nominal start.
            var routeLegStartPoint = previousLegPoints != null ? previousLegPoints.EndPoint : legPoints.StartPoint;

            if (legPoints.CalculatedTurnPoint != null)
            {
                var baseDistance = PointCalculator.CalculateDistance(routeLegStartPoint, legPoints.Waypoint);
                var distanceToTurn = PointCalculator.CalculateDistance(legPoints.CalculatedTurnPoint.Value, legPoints.Waypoint);
                // A turn point farther from the waypoint than the start is invalid. For example, a
                // start 5 away with a turn 7 away fails.
                if (distanceToTurn > baseDistance)
                {
                    return false;
                }
            }

            var nextWaypointDistance = PointCalculator.CalculateDistance(nextLegPoints.Waypoint, legPoints.Waypoint);
            var routeEndDistance = PointCalculator.CalculateDistance(legPoints.EndPoint, legPoints.Waypoint);
            // The route must end nearer the waypoint than the next waypoint is, or the turn is
            // invalid.
            return routeEndDistance < nextWaypointDistance;
        }

        private string GetErrorsString()
        {
            var sb = new StringBuilder();

            foreach (var turnValidationError in TurnValidationErrors)
            {
                sb.AppendLine($"Waypoint '{turnValidationError.Waypoint.Name}': {turnValidationError.ErrorText}");
            }

            // Trim drops the newline after the last line.
            return sb.ToString().Trim();
        }
    }
}
