/*
 * Watches the main model's current route and raises one RouteChanged event whenever the route is
 * swapped, its leg or waypoint collections change, or a leg or waypoint changes one of the listed
 * properties. Handlers are attached in the constructor and moved along as the route and its items
 * change. Two hash sets record which legs and waypoints carry a handler, so none is subscribed
 * twice. Dispose detaches everything, and no events are raised after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Chartplanner.Model {
    // ReSharper disable once InconsistentNaming
    public class RouteChangeMonitor : IDisposable {
        private readonly IMainModel _mainModel;
        private IRoute _currentRoute;
        private bool _isDisposed;

        // ReSharper disable once InconsistentNaming
        private static readonly string[] _legPropertiesToMonitor = new[] { "From", "To", nameof(ILeg.PortsideXtd), nameof(ILeg.StarboardXtd) };
        // ReSharper disable once InconsistentNaming
        private static readonly string[] _waypointPropertiesToMonitor = new[] { "Position", "LegType", "TurnRadius" };

        /// <summary>
        /// An item is added to its set when its handler is attached and removed when the handler is
        /// detached, so each set matches the items that are subscribed.
        /// </summary>
        private readonly HashSet<ILeg> _attachedLegs = new HashSet<ILeg>();
        private readonly HashSet<IWaypoint> _attachedWaypoints = new HashSet<IWaypoint>();

        public event EventHandler RouteChanged;

        public RouteChangeMonitor(IMainModel mainModel) {
            _mainModel = mainModel ?? throw new ArgumentNullException(nameof(mainModel));

            // The route is stored in _currentRoute before its listeners are registered, so the
            // same instance is unsubscribed later even after the model's Route has changed.
            _currentRoute = mainModel.Route;
            RegisterMainModelListener();
            RegisterRouteListeners(_currentRoute);
        }

        /// <summary>
        /// Repeated calls return at once. The flag also stops RaiseRouteChanged if a handler still
        /// fires.
        /// </summary>
        public void Dispose() {
            if (_isDisposed) {
                return;
            }

            UnregisterMainModelListener();
            UnregisterRouteListeners(_currentRoute);

            _isDisposed = true;
        }

        private void RegisterMainModelListener() {
            _mainModel.PropertyChanged += OnMainModelPropertyChanged;
        }

        private void UnregisterMainModelListener() {
            _mainModel.PropertyChanged -= OnMainModelPropertyChanged;
        }

        /// <summary>
        /// A null route is skipped. Both collections must implement INotifyCollectionChanged, or
        /// the casts throw InvalidCastException.
        /// </summary>
        private void RegisterRouteListeners(IRoute route) {
            if (route == null) {
                return;
            }

            ((INotifyCollectionChanged)route.Legs).CollectionChanged += OnRouteLegsCollectionChanged;
            ((INotifyCollectionChanged)route.Waypoints).CollectionChanged += OnRouteWaypointsCollectionChanged;
            RegisterLegListeners(route.Legs);
            RegisterWaypointListeners(route.Waypoints);
        }

        private void UnregisterRouteListeners(IRoute route) {
            if (route == null) {
                return;
            }

            ((INotifyCollectionChanged)route.Legs).CollectionChanged -= OnRouteLegsCollectionChanged;
            ((INotifyCollectionChanged)route.Waypoints).CollectionChanged -= OnRouteWaypointsCollectionChanged;
            UnregisterLegListeners(route.Legs);
            UnregisterWaypointListeners(route.Waypoints);
        }

        private void RegisterLegListeners(ICollection<ILeg> legs) {
            foreach (var leg in legs) {
                // HashSet.Add returns false for an item that is already tracked, so a leg is never
                // subscribed twice.
                if (_attachedLegs.Add(leg)) {
                    leg.PropertyChanged += OnLegPropertyChanged;
                }
            }
        }

        private void UnregisterLegListeners(ICollection<ILeg> legs) {
            foreach (var leg in legs) {
                if (_attachedLegs.Remove(leg)) {
                    leg.PropertyChanged -= OnLegPropertyChanged;
                }
            }
        }

        private void RegisterWaypointListeners(ICollection<IWaypoint> waypoints) {
            foreach (var waypoint in waypoints) {
                if (_attachedWaypoints.Add(waypoint)) {
                    waypoint.PropertyChanged += OnWaypointPropertyChanged;
                }
            }
        }

        private void UnregisterWaypointListeners(ICollection<IWaypoint> waypoints) {
            foreach (var waypoint in waypoints) {
                if (_attachedWaypoints.Remove(waypoint)) {
                    waypoint.PropertyChanged -= OnWaypointPropertyChanged;
                }
            }
        }

        /// <summary>
        /// The old route is unsubscribed before the new one is read from the model. The event fires
        /// even when the new route is null.
        /// </summary>
        private void OnMainModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(IMainModel.Route)) {
                UnregisterRouteListeners(_currentRoute);
                _currentRoute = _mainModel.Route;
                RegisterRouteListeners(_currentRoute);

                RaiseRouteChanged();
            }
        }

        private void OnRouteLegsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Reset carries no item lists, so every tracked leg is detached and the collection's
            // current contents are attached again. ToList takes a snapshot because detaching
            // removes from the set during the loop.
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                UnregisterLegListeners(_attachedLegs.ToList());
                RegisterLegListeners((ICollection<ILeg>)sender);
            } else {
                // Add, Remove, Replace and Move are handled alike: old items are detached, then
                // new items are attached, so a moved leg ends up subscribed again. A missing list
                // counts as empty.
                UnregisterLegListeners(e.OldItems?.Cast<ILeg>().ToList() ?? new List<ILeg>());
                RegisterLegListeners(e.NewItems?.Cast<ILeg>().ToList() ?? new List<ILeg>());
            }

            RaiseRouteChanged();
        }

        /// <summary>
        /// Handles waypoints the same way as the leg handler, using the waypoint set.
        /// </summary>
        private void OnRouteWaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                UnregisterWaypointListeners(_attachedWaypoints.ToList());
                RegisterWaypointListeners((ICollection<IWaypoint>)sender);
            } else {
                UnregisterWaypointListeners(e.OldItems?.Cast<IWaypoint>().ToList() ?? new List<IWaypoint>());
                RegisterWaypointListeners(e.NewItems?.Cast<IWaypoint>().ToList() ?? new List<IWaypoint>());
            }

            RaiseRouteChanged();
        }

        /// <summary>
        /// Only From, To, PortsideXtd and StarboardXtd matter; other leg property changes are
        /// ignored.
        /// </summary>
        private void OnLegPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (_legPropertiesToMonitor.Contains(e.PropertyName)) {
                RaiseRouteChanged();
            }
        }

        /// <summary>
        /// Only Position, LegType and TurnRadius changes count.
        /// </summary>
        private void OnWaypointPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (_waypointPropertiesToMonitor.Contains(e.PropertyName)) {
                RaiseRouteChanged();
            }
        }

        /// <summary>
        /// Every change path ends here, so disposal silences all of them. With no subscribers
        /// nothing happens.
        /// </summary>
        private void RaiseRouteChanged() {
            if (_isDisposed) {
                return;
            }
            RouteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
