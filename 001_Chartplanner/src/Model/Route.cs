/*
 * Keeps a route's legs in step with its ordered waypoint list and derives total distance, total
 * time and per-waypoint ETAs from them. Each change to Waypoints runs through
 * Waypoints_CollectionChanged, which inserts, rewires or removes legs so that leg i runs from
 * waypoint i to waypoint i+1, renumbers waypoint Ids from 1, then calls CalculateRoute. Edits to a
 * waypoint's position, leg type or speed, and any new ETD, also end in CalculateRoute. Only
 * single-item adds and removes, plus Reset, are handled; Replace and Move throw.
 */
using Chartplanner.Manager.Settings;
using Chartplanner.Rtz.Common.Models;
using Chartplanner.WpfUtils;
using Dalmefen.Shared.Net.DateTimeHelpers;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Chartplanner.Model
{
    public class Route : ObservableBase, IRoute
    {
        #region *** Static methods  ***

        /// <summary>
        /// The constructor is private, so this factory is the only way to obtain a route.
        /// </summary>
        public static IRoute Create()
        {
            return new Route();
        }

        #endregion

        /// <summary>
        /// Writable backing store behind the read-only Legs view; only this class changes it,
        /// deriving each leg from Waypoints.
        /// </summary>
        private readonly ObservableCollection<ILeg> _internalLegs;
        /// <summary>
        /// Departure time defaults to the provider's current time at the moment the route is
        /// constructed.
        /// </summary>
        private DateTime _etd = new DateTimeProviderFactory().DateTimeProvider.Now;

        private TimeSpan _totalTime;
        private bool _routeIsBeingCalculated;

        private Route()
        {
            _internalLegs = new ObservableCollection<ILeg>();
            Legs          = new ReadOnlyObservableCollection<ILeg>(_internalLegs);
            Waypoints     = new ObservableCollection<IWaypoint>();

            Waypoints.CollectionChanged += Waypoints_CollectionChanged;
        }

        public ReadOnlyObservableCollection<ILeg> Legs { get; private set; }
        public ObservableCollection<IWaypoint> Waypoints { get; private set; }
        public IRtzRoute ImportedRtzRoute { get; set; }
        
        public double TotalDistance { get; private set; }

        public TimeSpan TotalTime => _totalTime;

        /// <summary>
        /// Derived on each read from ETD and the last computed total, e.g. ETD 08:00 plus a total
        /// of 1:30 gives 09:30.
        /// </summary>
        public DateTime ETA => ETD + TotalTime;

        public DateTime ETD
        {
            get { return _etd; }
            set
            {
                _etd = value; ;
                // A new departure time shifts the ETA of every waypoint, so the whole chain is
                // recomputed.
                CalculateRoute();
            }
        }

        private void RecalculateRoute(object from, EventArgs args)
        {
            CalculateRoute();
        }

        private void CalculateRoute()
        {
            // Re-entrancy guard: a call made while a calculation runs returns at once instead of
            // restarting it, and the finally block clears the flag even if a leg throws.
            if (_routeIsBeingCalculated)
            {
                return;
            }
            try
            {
                _routeIsBeingCalculated = true;

                TotalDistance = 0D;
                _totalTime = default(TimeSpan);

                if (Legs.Count == 0)
                {
                    // With one waypoint and no legs, that waypoint still gets the departure time
                    // as its ETA; an empty route changes nothing.
                    if (Waypoints.Count > 0)
                    {
                        Waypoints[0].ETA = ETD;
                    }
                }
                else
                {
                    Legs.First().From.ETA = ETD;

                    // ETAs chain through the legs in order, relying on each leg's From being the
                    // previous leg's To. Example: ETD 08:00 with durations 1:00 and 0:30 gives
                    // waypoint ETAs 08:00, 09:00 and 09:30 and a TotalTime of 1:30.
                    for (int leg_nr = 0; leg_nr < Legs.Count; leg_nr++)
                    {
                        ILeg leg = Legs[leg_nr];
                        TotalDistance += leg.Distance;
                        _totalTime += leg.Duration;
                        leg.To.ETA = leg.From.ETA + leg.Duration;
                    }
                }
            }
            finally
            {
                _routeIsBeingCalculated = false;
            }
        }

        /// <summary>
        /// Ids are 1-based positions; waypoints before startIndex keep their position after a
        /// change there, so only the tail is visited, and an Id is written only when it differs.
        /// </summary>
        private void UpdateWaypointIds(int startIndex = 0)
        {
            for (int index = startIndex; index < Waypoints.Count; index++)
            {
                var id = index + 1;
                if (Waypoints[index].Id != id)
                {
                    Waypoints[index].Id = id;
                }
            }
        }

        void Waypoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The foreach casts each item to the concrete Waypoint type, so another
                    // IWaypoint implementation throws InvalidCastException; these subscriptions
                    // are what make waypoint edits recalculate the route.
                    foreach (Waypoint waypoint in e.NewItems)
                    {
                        waypoint.OnPositionChanged += RecalculateRoute;
                        waypoint.OnLegTypeChanged  += RecalculateRoute;
                        waypoint.OnSpeedChanged    += RecalculateRoute;
                    }

                    if (e.NewItems.Count != 1)
                    {
                        throw new NotSupportedException();
                    }

                    if (Waypoints.Count > 1)
                    {
                        int index = e.NewStartingIndex;

                        // A leg from the new first waypoint to the old first one is added; the
                        // former first leg already starts at that old waypoint, so it needs no
                        // rewiring.
                        if (index == 0)
                        {
                            Leg leg = new Leg(Waypoints[0], Waypoints[1]);
                            _internalLegs.Insert(0, leg);
                            leg.PortsideXtd                  = VesselSettingsManager.GetSetting(v => v.DefaultPortsideXtd);
                            leg.StarboardXtd                 = VesselSettingsManager.GetSetting(v => v.DefaultStarboardXtd);
                            leg.SafetyContour                = VesselSettingsManager.GetSetting(v => v.DefaultSafetyContour);
                            leg.DraughtForward               = VesselSettingsManager.GetSetting(v => v.DefaultDraughtForward);
                            leg.DraughtAft                   = VesselSettingsManager.GetSetting(v => v.DefaultDraughtAft);
                            leg.Masthead                     = VesselSettingsManager.GetSetting(v => v.DefaultMastHead);
                        }
                        else
                        {
                            int legIndex = index - 1;
                            ILeg leg = new Leg(Waypoints[legIndex], Waypoints[index]);
                            _internalLegs.Insert(legIndex, leg);

                            // The route's first leg takes vessel defaults; later legs copy their
                            // settings from the leg before them.
                            if (legIndex == 0)
                            {
                                leg.PortsideXtd                  = VesselSettingsManager.GetSetting(v => v.DefaultPortsideXtd);
                                leg.StarboardXtd                 = VesselSettingsManager.GetSetting(v => v.DefaultStarboardXtd);
                                leg.SafetyContour                = VesselSettingsManager.GetSetting(v => v.DefaultSafetyContour);
                                leg.DraughtForward               = VesselSettingsManager.GetSetting(v => v.DefaultDraughtForward);
                                leg.DraughtAft                   = VesselSettingsManager.GetSetting(v => v.DefaultDraughtAft);
                                leg.Masthead                     = VesselSettingsManager.GetSetting(v => v.DefaultMastHead);
                            }
                            else if (legIndex > 0)
                            {
                                int previousLegIndex = index - 2;
                                ILeg previousLeg     = Legs[previousLegIndex];
                                leg.PortsideXtd      = previousLeg.PortsideXtd;
                                leg.StarboardXtd     = previousLeg.StarboardXtd;
                                leg.SafetyContour    = previousLeg.SafetyContour;
                                leg.DraughtForward   = previousLeg.DraughtForward;
                                leg.DraughtAft       = previousLeg.DraughtAft;
                                leg.Masthead         = previousLeg.Masthead;
                                leg.DynamicUKC       = previousLeg.DynamicUKC;
                                leg.StaticUKC        = previousLeg.StaticUKC;
                            }

                            // A waypoint inserted between two others leaves the leg that started
                            // at its predecessor at Legs[index], which must now start at the new
                            // waypoint. Example: A,B,C with legs A-B,B-C; inserting X at 2 adds
                            // B-X, then B-C becomes X-C. Appending needs no rewiring.
                            if (index < Legs.Count)
                            {
                                leg = Legs[index];
                                leg.From = Waypoints[index];
                            }
                        }
                    }

                    UpdateWaypointIds(e.NewStartingIndex);

                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems.Count != 1)
                        {
                            throw new NotSupportedException();
                        }

                        int index = e.OldStartingIndex;

                        if (index == 0)
                        {
                            // Removing the only waypoint leaves no leg to drop.
                            if (Legs.Count > 0)
                            {
                                _internalLegs.RemoveAt(0);
                            }
                        }
                        else
                        {
                            // The leg that started at the removed waypoint is reattached to its
                            // predecessor, then the leg that ended there is dropped. Example:
                            // removing C from A,B,C,D leaves legs A-B and B-D; removing the last
                            // waypoint only drops the final leg.
                            if (index < Legs.Count)
                            {
                                Legs[index].From = Waypoints[index - 1];
                            }

                            _internalLegs.RemoveAt(index - 1);
                        }

                        UpdateWaypointIds(e.OldStartingIndex);
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    throw new NotSupportedException();
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();
                case NotifyCollectionChangedAction.Reset:
                    // A reset discards all legs and renumbers whatever waypoints remain from the
                    // start.
                    _internalLegs.Clear();
                    UpdateWaypointIds(0);
                    break;
                default:
                    break;
            }
            CalculateRoute();
        }
    }
}
