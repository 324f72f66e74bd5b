/*
 * Records edits to one waypoint, its leg and the route as a single undo step. The constructor
 * snapshots the route ETD, the waypoint name and turn radius, the leg type and speed of the leg's
 * From waypoint, and the leg's own values. DoAction runs each edit at once and keeps it, so Do can
 * replay every edit in order. The first DoAction registers the step with the main model, and Undo
 * writes the snapshot back.
 */
using Chartplanner.Model;
using System;
using System.Collections.Generic;

namespace Chartplanner.CpModel.Undoable
{
    public class LegAndWaypointEditUndoableAction : UndoableAction
    {
        private readonly ILeg _leg;
        private readonly IWaypoint _waypoint;
        private readonly IRoute _route;

        public LegAndWaypointEditUndoableAction(ILeg leg, IWaypoint waypoint, IRoute route)
        {
            _leg = leg;
            _waypoint = waypoint;
            _route = route;
            // The ETD, name and turn radius are saved because edits may change them, also on the
            // starting waypoint, which has no leg. Leg values are snapshotted only with a leg.
            _oldEtd = _route.ETD;
            // With no leg, LegType.GreatCircle and speed 0 fill the snapshot, and Undo returns
            // before reading them in that case.
            _oldWaypoint = new Waypoint(_waypoint.Position, _leg?.From.LegType ?? LegType.GreatCircle, _leg?.From.Speed ?? 0)
                           {
                               Name = _waypoint.Name,
                               TurnRadius = _waypoint.TurnRadius
                           };
            if (_leg != null)
            {
                // Undo restores exactly these twelve values; leg properties not listed here are
                // not part of the snapshot.
                _oldLeg = new Leg(_leg.From, _leg.To)
                          {
                              PortsideXtd = _leg.PortsideXtd,
                              StarboardXtd = _leg.StarboardXtd,
                              SafetyContour = _leg.SafetyContour,
                              DraughtForward = _leg.DraughtForward,
                              DraughtAft = _leg.DraughtAft,
                              StaticUKC = _leg.StaticUKC,
                              DynamicUKC = _leg.DynamicUKC,
                              Masthead = _leg.Masthead,
                              LegReport = _leg.LegReport,
                              LegInfo = _leg.LegInfo,
                              LegNote1 = _leg.LegNote1,
                              LegNote2 = _leg.LegNote2
                          };
            }
        }

        public override string Description
        {
            get { return "change waypoint settings"; }
        }

        /// <summary>
        /// Replays every recorded edit on the same leg, waypoint and route, in the order DoAction
        /// received them; the model argument is not used.
        /// </summary>
        public override void Do(IMainModel model)
        {
            foreach (var action in _actions)
                action(_leg, _waypoint, _route);
        }

        /// <summary>
        /// Restores the state from construction time, not from before the latest edit, so one Undo
        /// reverts every edit recorded through DoAction.
        /// </summary>
        public override void Undo(IMainModel model)
        {
            _route.ETD = _oldEtd;

            _waypoint.Name = _oldWaypoint.Name;
            _waypoint.TurnRadius = _oldWaypoint.TurnRadius;

            // Without a leg no leg values were snapshotted, so there are none to restore.
            if (_leg == null)
            {
                return;
            }

            // Leg type and speed were taken from the leg's From waypoint, so they go back there,
            // not to _waypoint.
            _leg.From.LegType = _oldWaypoint.LegType;
            _leg.From.Speed = _oldWaypoint.Speed;

            _leg.PortsideXtd = _oldLeg.PortsideXtd;
            _leg.StarboardXtd = _oldLeg.StarboardXtd;
            _leg.SafetyContour = _oldLeg.SafetyContour;
            _leg.DraughtForward = _oldLeg.DraughtForward;
            _leg.DraughtAft = _oldLeg.DraughtAft;
            _leg.StaticUKC = _oldLeg.StaticUKC;
            _leg.DynamicUKC = _oldLeg.DynamicUKC;
            _leg.Masthead = _oldLeg.Masthead;
            _leg.LegReport = _oldLeg.LegReport;
            _leg.LegInfo = _oldLeg.LegInfo;
            _leg.LegNote1 = _oldLeg.LegNote1;
            _leg.LegNote2 = _oldLeg.LegNote2;
        }

        /// <summary>
        /// Runs the edit immediately and stores it for Do; _hasRegistered makes the first call the
        /// only one that registers this instance, however many edits pass through it.
        /// </summary>
        public void DoAction(Action<ILeg, IWaypoint, IRoute> action)
        {
            _actions.Add(action);
            action(_leg, _waypoint, _route);

            if (!_hasRegistered)
            {
                new MainModelFactory().MainModel.RegisterLegAndWaypointEditUndoableAction(this);
                _hasRegistered = true;
            }
        }

        private readonly List<Action<ILeg, IWaypoint, IRoute>> _actions = new List<Action<ILeg, IWaypoint, IRoute>>();

        private readonly Leg _oldLeg;
        private readonly Waypoint _oldWaypoint;
        private readonly DateTime _oldEtd;

        private bool _hasRegistered;
    }
}
