/*
 * Implements undoable insertion of a waypoint at a fixed index. Undo removes whatever is at that
 * index, so the route must be unchanged in between.
 */
using Chartplanner.Helper.Net.Enums;

namespace Chartplanner.Model
{
    public class InsertWaypointUndoableAction : UndoableAction
    {
        private readonly int _index;
        private readonly IWaypoint _waypoint;

        public InsertWaypointUndoableAction(int index, IWaypoint waypoint)
        {
            _index = index;
            _waypoint = waypoint;
        }

        public override string Description
        {
            get { return "add waypoint"; }
        }

        public override void Do(IMainModel model)
        {
            model.Route.Waypoints.Insert(_index, _waypoint);
        }

        public override void Undo(IMainModel model)
        {
            model.Route.Waypoints.RemoveAt(_index);
        }
    }
}
