/*
 * Implements an undoable move of one waypoint that swaps its position with the stored one, so the
 * inherited Undo, which calls Do again, reverses it.
 */
using System.Windows;

namespace Chartplanner.Model
{
    public class ChangePositionUndoableAction : UndoableAction
    {
        private readonly IWaypoint _waypoint;
        private Point _position;

        public ChangePositionUndoableAction(IWaypoint waypoint, Point position)
        {
            _waypoint = waypoint;
            _position = position;
        }

        public override string Description
        {
            get { return "change position"; }
        }

        public override void Do(IMainModel model)
        {
            var previousPosition = _waypoint.Position;
            _waypoint.Position = _position;
            // After Do, the field holds the old position, ready for the next swap.
            _position = previousPosition;
        }

        /// <summary>
        /// Absorbs another position action by applying its stored position to this action's
        /// waypoint; it reports true so the caller can treat the two as one step.
        /// </summary>
        public override bool Merge(UndoableAction action)
        {
            var newerAction = action as ChangePositionUndoableAction;
            if (newerAction != null)
            {
                _waypoint.Position = newerAction._position;
                return true;
            }
            return false;
        }
    }
}
