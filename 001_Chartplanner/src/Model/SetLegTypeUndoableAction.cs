/*
 * Implements an undoable change of one waypoint's leg type between two fixed values.
 */
using Chartplanner.Helper.Net.Enums;

namespace Chartplanner.Model
{
    public class SetLegTypeUndoableAction : UndoableAction
    {
        public override string Description
        {
            get { return "change leg type"; }
        }

        private readonly IWaypoint _waypoint;
        private readonly LegType _newLegtype, _oldLegtype;

        public SetLegTypeUndoableAction(IWaypoint waypoint, LegType legtype)
        {
            _waypoint = waypoint;
            // The old type is read at construction, not in Do, so the action must be created
            // before the type is changed elsewhere.
            _oldLegtype = waypoint.LegType;
            _newLegtype = legtype;
        }

        public override void Do(IMainModel model)
        {
            _waypoint.LegType = _newLegtype;
        }

        public override void Undo(IMainModel model)
        {
            _waypoint.LegType = _oldLegtype;
        }
    }
}
