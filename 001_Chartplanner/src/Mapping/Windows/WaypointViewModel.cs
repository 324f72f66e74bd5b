/*
 * Lets a window edit one waypoint together with its incoming leg, which is the route leg whose To
 * is that waypoint. Leg values are read through the incoming leg. Speed and leg type come from
 * that leg's From waypoint, and the starting point's time comes from the route's ETD. Each setter
 * clamps its value, ignores a value equal to the stored one, and then writes through one shared
 * LegAndWaypointEditUndoableAction before raising PropertyChanged. The view model listens to its
 * own PropertyChanged to bump the waypoint's Revision once per instance. It also listens to the
 * mapping event manager to refresh the turn-radius error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chartplanner.CpModel.Undoable;
using Chartplanner.Manager.Settings;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Model;
using Chartplanner.WpfUtils;

namespace Chartplanner.Mapping.Windows
{
    /// <summary>
    /// Built fresh for each WaypointWindow, so the once-only revision bump covers one window's
    /// lifetime.
    /// </summary>
    internal class WaypointViewModel : ObservableBase
    {
        private readonly IWaypoint _waypoint;
        private readonly IRoute _route;
        private readonly LegsManager _legsManager;
        private readonly LegAndWaypointEditUndoableAction _undoableAction;

        /// <summary>
        /// Set on the first tracked property change and never cleared here, so Revision rises by at
        /// most one per instance.
        /// </summary>
        private bool _hasChangedInCurrentSession;

        public WaypointViewModel(IWaypoint waypoint,
                                 IRoute route,
                                 LegsManager legsManager,
                                 MappingEventManager mappingEventManager)
        {
            _waypoint = waypoint;
            _route = route;
            _legsManager = legsManager;

            // Seeds the error text before any subscription exists, so no change notification is
            // needed yet.
            TurnRadiusErrorText =
                _legsManager.TurnValidationErrors.FirstOrDefault(x => x.Waypoint == waypoint)?.ErrorText;

            // Subscribed in the constructor so that the first edit made through any setter already
            // counts toward the revision bump.
            this.PropertyChanged += OnViewModelPropertyChanged;
            mappingEventManager.TurnValidationErrorsChanged += OnTurnValidationErrorsChanged;

            // The leg resolved at this moment is handed to the action along with the waypoint and
            // route; for the starting point this is null.
            _undoableAction = new LegAndWaypointEditUndoableAction(this.IncomingLeg, _waypoint, _route);
        }

        public string Title => _waypoint.PositionString;

        /// <summary>
        /// The count check keeps an empty route from throwing on Waypoints[0]; with no waypoints
        /// nothing is a starting point.
        /// </summary>
        public bool IsStartingPoint => _route.Waypoints.Count > 0 && _waypoint == _route.Waypoints[0];

        /// <summary>
        /// The starting point shows the route's departure time and every other waypoint shows its
        /// arrival time, matching the Date and Time getters below.
        /// </summary>
        public string TimeLabel => this.IsStartingPoint ? "ETD" : "ETA";

        #region Leg Properties
        /// <summary>
        /// Speed for the leg arriving here is kept on the leg's From waypoint, so editing it
        /// changes the previous waypoint's Speed.
        /// </summary>
        public double Speed
        {
            get
            {
                var incomingLeg = this.IncomingLeg;
                if (incomingLeg == null)
                {
                    // The starting point falls back to the vessel's default speed; the value is
                    // shown but cannot be set.
                    return VesselSettingsManager.GetSetting(v => v.DefaultSpeed);
                }

                return incomingLeg.From.Speed;
            }
            set
            {
                // The starting waypoint has no incoming leg to take the speed.
                if (this.IncomingLeg == null)
                {
                    return;
                }

                // Compares with what the getter reads and the action writes: the incoming leg's
                // From waypoint.
                if (this.IncomingLeg.From.Speed == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.From.Speed = value);

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Builds a new list of every LegType value on each read.
        /// </summary>
        public List<LegType> LegTypes => System.Enum.GetValues(typeof(LegType)).Cast<LegType>().ToList();

        public LegType SelectedLegType
        {
            // GreatCircle is only a display default for the starting point; the setter ignores
            // edits when there is no incoming leg.
            get => this.IncomingLeg?.From.LegType ?? LegType.GreatCircle;
            set
            {
                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (value == this.IncomingLeg?.From.LegType)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.From.LegType = value);

                RaisePropertyChanged();
            }
        }

        public int Id => _waypoint.Id;

        public string Name
        {
            get => _waypoint.Name;
            set
            {
                if (_waypoint.Name == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => waypoint.Name = value);

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Recomputed on every access rather than cached, so it follows changes to the route's
        /// legs. SingleOrDefault returns null when no leg ends here and throws if two or more legs
        /// do.
        /// </summary>
        private ILeg IncomingLeg
        {
            get { return _route.Legs.SingleOrDefault(x => x.To == _waypoint); }
        }

        /// <summary>
        /// Set only at construction and when turn validation errors change; it holds the first
        /// matching error's text or null.
        /// </summary>
        public string TurnRadiusErrorText { get; private set; }

        public bool ShouldShowTurnRadiusErrorText => !string.IsNullOrWhiteSpace(TurnRadiusErrorText);

        /// <summary>
        /// Clamped to the range 0 to 5 before comparing, so 7.2 is stored as 5 and -1 as 0. If the
        /// clamped value equals the stored one, nothing is written.
        /// </summary>
        public decimal TurnRadius
        {
            get => _waypoint.TurnRadius;
            set
            {
                // Check validation first
                if (value > 5)
                {
                    value = 5;
                }

                if (value < 0)
                {
                    value = 0;
                }

                if (_waypoint.TurnRadius == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => waypoint.TurnRadius = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Reads 0.3 when there is no incoming leg. Writes are clamped to the range 0 to 10 first,
        /// so 12 becomes 10, and are then dropped for the starting point.
        /// </summary>
        public decimal PortsideXtd
        {
            get => this.IncomingLeg?.PortsideXtd ?? 0.3m;
            set
            {
                // Check validation first
                if (value > 10)
                {
                    value = 10;
                }

                if (value < 0)
                {
                    value = 0;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.PortsideXtd == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.PortsideXtd = value);
                RaisePropertyChanged();
            }
        }

        public decimal StarboardXtd
        {
            // Same rules as PortsideXtd: a 0.3 display default and a clamp from 0 to 10.
            get => this.IncomingLeg?.StarboardXtd ?? 0.3m;
            set
            {
                // Check validation first
                if (value > 10)
                {
                    value = 10;
                }

                if (value < 0)
                {
                    value = 0;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.StarboardXtd == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.StarboardXtd = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Only a lower bound applies: negative values become 0 and large values pass unchanged.
        /// The display default is 15.
        /// </summary>
        public decimal SafetyContour
        {
            get => this.IncomingLeg?.SafetyContour ?? 15;
            set
            {
                // Check validation first
                if (value < 0)
                {
                    value = 0;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.SafetyContour == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.SafetyContour = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Null is a valid value here. The lifted comparison null &lt; 0m is false, so null skips
        /// the clamp and clears the leg's draught.
        /// </summary>
        public decimal? DraughtForward
        {
            get => this.IncomingLeg?.DraughtForward;
            set
            {
                // Check validation first
                if (value < 0m)
                {
                    value = 0m;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.DraughtForward == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.DraughtForward = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same rules as DraughtForward: negative becomes 0, and null passes through.
        /// </summary>
        public decimal? DraughtAft
        {
            get => this.IncomingLeg?.DraughtAft;
            set
            {
                // Check validation first
                if (value < 0m)
                {
                    value = 0m;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.DraughtAft == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.DraughtAft = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same rules as DraughtForward: negative becomes 0, and null passes through.
        /// </summary>
        public decimal? StaticUKC
        {
            get => this.IncomingLeg?.StaticUKC;
            set
            {
                // Check validation first
                if (value < 0m)
                {
                    value = 0m;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.StaticUKC == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.StaticUKC = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same rules as DraughtForward: negative becomes 0, and null passes through.
        /// </summary>
        public decimal? DynamicUKC
        {
            get => this.IncomingLeg?.DynamicUKC;
            set
            {
                // Check validation first
                if (value < 0m)
                {
                    value = 0m;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.DynamicUKC == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.DynamicUKC = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same rules as DraughtForward: negative becomes 0, and null passes through.
        /// </summary>
        public decimal? Masthead
        {
            get => this.IncomingLeg?.Masthead;
            set
            {
                // Check validation first
                if (value < 0m)
                {
                    value = 0m;
                }

                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.Masthead == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.Masthead = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Free text has no clamping. Equality is by string content, so setting the same text again
        /// records no action.
        /// </summary>
        public string LegReport
        {
            get => this.IncomingLeg?.LegReport;
            set
            {
                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.LegReport == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.LegReport = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as LegReport: no clamping, and text equal to the stored value records no
        /// action.
        /// </summary>
        public string LegInfo
        {
            get => this.IncomingLeg?.LegInfo;
            set
            {
                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.LegInfo == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.LegInfo = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as LegReport: no clamping, and text equal to the stored value records no
        /// action.
        /// </summary>
        public string LegNote1
        {
            get => this.IncomingLeg?.LegNote1;
            set
            {
                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.LegNote1 == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.LegNote1 = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same pattern as LegReport: no clamping, and text equal to the stored value records no
        /// action.
        /// </summary>
        public string LegNote2
        {
            get => this.IncomingLeg?.LegNote2;
            set
            {
                if (this.IncomingLeg == null)
                {
                    return;
                }

                if (this.IncomingLeg.LegNote2 == value)
                {
                    return;
                }

                _undoableAction.DoAction((leg, waypoint, route) => leg.LegNote2 = value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// False only for a waypoint that no leg ends at, which is what the leg setters treat as
        /// nothing to edit.
        /// </summary>
        public bool HasIncomingLeg => this.IncomingLeg != null;

        #endregion

        #region Waypoint Properties
        /// <summary>
        /// Only the route's ETD is editable. The ETA of any other waypoint is read-only, and
        /// setting it throws NotSupportedException.
        /// </summary>
        public DateTime Date
        {
            get => this.IsStartingPoint ? _route.ETD.Date : _waypoint.ETA.Date;
            set
            {
                if (!this.IsStartingPoint)
                {
                    throw new NotSupportedException("Cannot set the ETA/ETD other than Route.ETD");
                }
                UpdateRouteEtd(date: value);
                RaisePropertyChanged("Date");
            }
        }

        /// <summary>
        /// Same rule as Date: only the starting point may set it, and any other waypoint throws
        /// NotSupportedException.
        /// </summary>
        public TimeSpan Time
        {
            get => this.IsStartingPoint ? _route.ETD.TimeOfDay : _waypoint.ETA.TimeOfDay;
            set
            {
                if (!this.IsStartingPoint)
                {
                    throw new NotSupportedException("Cannot set the ETA/ETD other than Route.ETD");
                }

                UpdateRouteEtd(time: value);
                RaisePropertyChanged("Time");
            }
        }

        /// <summary>
        /// Combines date and time from the same source the Date and Time getters use.
        /// </summary>
        public DateTime DateTime => this.IsStartingPoint ? _route.ETD : _waypoint.ETA;

        /// <summary>
        /// Rebuilds ETD from parts instead of adding offsets, and always zeroes the seconds.
        /// </summary>
        private void UpdateRouteEtd(DateTime? date = null, TimeSpan? time = null)
        {
            if (date != null)
            {
                var dt = (DateTime)date;
                // Keeps the current hour and minute: an ETD at 14:35:20 moved to a new day becomes
                // 14:35:00 on that day. The DateTime constructor used here gives an Unspecified
                // kind.
                var newEtd = new DateTime(dt.Year, dt.Month, dt.Day, _route.ETD.Hour, _route.ETD.Minute, 0);
                _undoableAction.DoAction((leg, waypoint, route) => route.ETD = newEtd);
            }

            if (time != null)
            {
                var timeSpan = (TimeSpan)time;
                // Keeps the current day and takes only Hours and Minutes, so a TimeSpan of 1.02:30
                // yields 02:30, because Hours excludes whole days.
                var newEtd = new DateTime(_route.ETD.Year, _route.ETD.Month, _route.ETD.Day, timeSpan.Hours, timeSpan.Minutes, 0);
                _undoableAction.DoAction((leg, waypoint, route) => route.ETD = newEtd);
            }
        }
        #endregion

        /// <summary>
        /// Fires for every property this object raises, including the error-text ones, so the list
        /// limits the bump to user-editable values.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only increment revision once per session
            var propertiesToListenFor = new[]
            {
                nameof(Name),
                nameof(Speed),
                nameof(SelectedLegType),
                nameof(TurnRadius),
                nameof(PortsideXtd),
                nameof(StarboardXtd),
                nameof(SafetyContour),
                nameof(DraughtForward),
                nameof(DraughtAft),
                nameof(StaticUKC),
                nameof(DynamicUKC),
                nameof(Masthead),
                nameof(LegReport),
                nameof(LegInfo),
                nameof(LegNote1),
                nameof(LegNote2),
                nameof(Date),
                nameof(Time)
            };

            // Together with the flag, this means ten edits in one window still raise the
            // waypoint's Revision by exactly one.
            if (propertiesToListenFor.Contains(e.PropertyName) && !_hasChangedInCurrentSession)
            {
                _waypoint.Revision++;
                _hasChangedInCurrentSession = true;
            }
        }

        /// <summary>
        /// The event arguments are ignored; the handler re-queries the legs manager for this
        /// waypoint's first error, or null when none remains.
        /// </summary>
        private void OnTurnValidationErrorsChanged(object sender, TurnValidationErrorsChangedEventArgs e)
        {
            this.TurnRadiusErrorText =
                _legsManager.TurnValidationErrors.FirstOrDefault(x => x.Waypoint == _waypoint)?.ErrorText;

            RaisePropertyChanged(nameof(TurnRadiusErrorText));
            // Raised as well because ShouldShowTurnRadiusErrorText is derived from the text and
            // has no setter of its own to notify.
            RaisePropertyChanged(nameof(ShouldShowTurnRadiusErrorText));
        }
    }
}
