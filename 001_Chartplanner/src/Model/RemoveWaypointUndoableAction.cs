/*
 * Implements undoable removal of a route waypoint by index. Do saves the waypoint and the legs
 * that ended and started at it, and Undo re-inserts it at the same index. Undo then copies the
 * saved leg settings onto whichever legs now end and start at that waypoint.
 */
using System.Linq;

namespace Chartplanner.Model
{
    public class RemoveWaypointUndoableAction : UndoableAction
    {
        private readonly int _index;
        private IWaypoint _waypoint;
        /// <summary>
        /// Either leg can be null, for example the incoming leg of the first waypoint.
        /// </summary>
        private ILeg _incomingLeg, _outgoingLeg;

        public RemoveWaypointUndoableAction(int index)
        {
            _index = index;
        }

        public override string Description
        {
            get { return "remove waypoint"; }
        }

        public override void Do(IMainModel model)
        {
            // Captured on every Do, so a redo saves the current state of the legs again.
            _waypoint = model.Route.Waypoints[_index];
            _incomingLeg = model.Route.Legs.FirstOrDefault(x => x.To == _waypoint);
            _outgoingLeg = model.Route.Legs.FirstOrDefault(x => x.From == _waypoint);
            model.Route.Waypoints.RemoveAt(_index);
        }

        public override void Undo(IMainModel model)
        {
            model.Route.Waypoints.Insert(_index, _waypoint);

            // copy outgoing leg settings from old route to new route (restore leg properties destroyed by creation of new combined leg)
            if (_incomingLeg != null)
            {
                // The leg is looked up again after insertion, because the saved leg object is not
                // put back into the route.
                var legToUpdate = model.Route.Legs.FirstOrDefault(x => x.To == _waypoint);
                CopyLegProperties(legToUpdate, _incomingLeg);
            }
            if (_outgoingLeg != null)
            {
                var legToUpdate = model.Route.Legs.FirstOrDefault(x => x.From == _waypoint);
                CopyLegProperties(legToUpdate, _outgoingLeg);
            }
        }

        /// <summary>
        /// Does nothing if either leg is missing; it copies cross-track limits, safety contour,
        /// draughts, masthead, UKC values, report, info and notes.
        /// </summary>
        private void CopyLegProperties(ILeg legToUpdate, ILeg leg)
        {
            if (legToUpdate != null && leg != null)
            {
                legToUpdate.PortsideXtd = leg.PortsideXtd;
                legToUpdate.StarboardXtd = leg.StarboardXtd;
                legToUpdate.SafetyContour = leg.SafetyContour;
                legToUpdate.DraughtForward = leg.DraughtForward;
                legToUpdate.DraughtAft = leg.DraughtAft;
                legToUpdate.Masthead = leg.Masthead;
                legToUpdate.DynamicUKC = leg.DynamicUKC;
                legToUpdate.StaticUKC = leg.StaticUKC;
                legToUpdate.LegReport = leg.LegReport;
                legToUpdate.LegInfo = leg.LegInfo;
                legToUpdate.LegNote1 = leg.LegNote1;
                legToUpdate.LegNote2 = leg.LegNote2;
            }
        }
    }
}
