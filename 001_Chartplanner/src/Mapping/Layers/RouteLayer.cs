/*
 * Keeps a map layer of route visuals in step with the route's leg and waypoint collections, whose
 * changes arrive through MappingEventManager. One root container holds four child containers in
 * drawing order: legs, Xtd visuals, waypoint connections and waypoints. Each leg change inserts or
 * removes one visual at the same index in each of the three leg containers, so all three stay
 * aligned with the legs list. Each waypoint visual also subscribes the layer to its waypoint's
 * position and leg type events, which raise a route change. A change reported by the main model's
 * route monitor re-renders every visual, and a highlight removal clears a state flag on all of
 * them.
 */
namespace Chartplanner.Mapping.Layers
{
    using System;
    using System.Collections.Specialized;

    using Chartplanner.Mapping.Data;
    using Chartplanner.Mapping.Debugging;
    using Chartplanner.Mapping.EventArguments;
    using Chartplanner.Mapping.Functions;
    using Chartplanner.Mapping.HitTesting.HitTestables;
    using Chartplanner.Mapping.HitTesting.Interfaces;
    using Chartplanner.Mapping.Visuals;
    using Chartplanner.Mapping.Visuals.ContainerVisuals;
    using Chartplanner.Model;
    using ChartplannerMapping.Visuals;
    using System.Linq;
    using System.Windows.Media;
    using VisualState = Chartplanner.Mapping.Functions.VisualState;

    internal class RouteLayer : ILayer
    {
        private readonly LegsManager _legsManager;

        private readonly MapView _mapView;

        private readonly LayerContainer _layerContainer;

        /// <summary>
        /// Root visual returned by GetMappingContainerVisual. The constructor adds its children as
        /// legs, Xtd, connections, waypoints, and later children draw over earlier ones, so
        /// waypoints end up on top.
        /// </summary>
        private readonly NonScalingVectorContainerVisual _mappingContainerVisual;

        private readonly ITopVisualHitTestable _topVisualHitTest;


        /// <summary>
        /// Held so that the handler on the previous model's route monitor can be detached when a
        /// new model arrives.
        /// </summary>
        private IMainModel _mainModel;


        public NonScalingVectorContainerVisual WaypointVisuals { get; }
        public NonScalingVectorContainerVisual LegVisuals { get; }
        public NonScalingVectorContainerVisual XtdVisuals { get; }
        public NonScalingVectorContainerVisual WaypointConnectionVisuals { get; }

        public RouteLayer(MapView mapView, LayerContainer layerContainer, MappingEventManager mappingEventManager, SuspensionManager suspensionManager, LegsManager legsManager)
        {
            _legsManager = legsManager;

            _mapView = mapView;
            _layerContainer = layerContainer;

            mappingEventManager.RouteChanged += OnRouteChanged;
            mappingEventManager.RouteHitTest += OnRouteHitTest;
            mappingEventManager.WaypointsCollectionChanged += OnWaypointsCollectionChanged;
            mappingEventManager.LegsCollectionChanged += OnLegsCollectionChanged;
            mappingEventManager.RemoveHighlight += OnRemoveHighlight;
            mappingEventManager.MainModelChanged += OnMainModelChanged;

            _mappingContainerVisual = new NonScalingVectorContainerVisual(_mapView, suspensionManager);


            LegVisuals = new NonScalingVectorContainerVisual(_mapView, suspensionManager);
            XtdVisuals = new NonScalingVectorContainerVisual(_mapView, suspensionManager);

            WaypointVisuals = new NonScalingVectorContainerVisual(_mapView, suspensionManager);
            WaypointConnectionVisuals = new NonScalingVectorContainerVisual(_mapView, suspensionManager);

            _mappingContainerVisual.Children.Add(LegVisuals);
            _mappingContainerVisual.Children.Add(XtdVisuals);
            _mappingContainerVisual.Children.Add(WaypointConnectionVisuals);
            _mappingContainerVisual.Children.Add(WaypointVisuals);


            // This is the only hit testable the layer exposes, and it is given the layer itself.
            _topVisualHitTest = new RouteTopVisualHitTestable(this);
        }

        public ContainerVisual GetMappingContainerVisual()
        {
            return _mappingContainerVisual;
        }

        public bool TryGetPointHitTestable(out IPointHitTestable pointHitTestable)
        {
            pointHitTestable = null;
            return false;
        }

        public bool TryGetAreaHitTestable(out IAreaHitTestable areaHitTestable)
        {
            areaHitTestable = null;
            return false;
        }

        public bool TryGetRouteHitTestable(out IRouteHitTestable routeHitTestable)
        {
            routeHitTestable = null;
            return false;
        }

        /// <summary>
        /// Returns true in every case, unlike the other three Try methods, so the top visual hit
        /// test is the only kind this layer takes part in.
        /// </summary>
        public bool TryGetTopVisualHitTestable(out ITopVisualHitTestable topVisualHitTest)
        {
            topVisualHitTest = _topVisualHitTest;
            return true;
        }

        private void OnRouteChanged(object sender, EventArgs args)
        {
            // The route check is enabled only while at least one leg visual exists, and it is
            // turned off for an empty route.
            _layerContainer.CanDoRouteCheck = LegVisuals.Children.Count > 0;
        }

        private void OnLegsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Records this handler only if it carries ShouldBeCalledOncePerUserActionAttribute; it
            // has none here, so nothing is stored.
            PerformanceDebugging.TrackMethodCalls();

            var legVisuals = LegVisuals.Children;
            var xtdVisuals = XtdVisuals.Children;
            var waypointConnectionVisuals = WaypointConnectionVisuals.Children;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new leg gets one visual at the same index in the leg, Xtd and
                    // connection containers. For example, two legs added at NewStartingIndex 3 go
                    // to index 3 and 4 in all three containers.
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        var leg = (Leg)(e.NewItems[i]);
                        var insertIndex = e.NewStartingIndex + i;

                        legVisuals.Insert(insertIndex, new LegVisual(leg, _legsManager));
                        xtdVisuals.Insert(insertIndex, new XtdVisual(leg, _legsManager, _mapView));
                        waypointConnectionVisuals.Insert(insertIndex, new WaypointConnectionVisual(leg, _legsManager));
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removal works by index range only, and OldItems supplies just the count, so
                    // this depends on the three containers staying aligned with the legs
                    // collection.
                    legVisuals.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                    xtdVisuals.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                    waypointConnectionVisuals.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    legVisuals.Clear();
                    xtdVisuals.Clear();
                    waypointConnectionVisuals.Clear();
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Replace and Move throw, so the legs collection may only report Add, Remove
                    // and Reset.
                    throw new NotSupportedException();
            }

            _mappingContainerVisual.UpdateContainerVisuals();
        }

        /// <summary>
        /// Called only when the route monitor reports a change. Each container is walked in turn,
        /// and children of any other visual type are skipped.
        /// </summary>
        private void RenderRoute()
        {
            foreach (var visual in LegVisuals.Children)
            {
                if (visual is LegVisual legVisual)
                {
                    legVisual.RenderLeg();
                }
            }

            foreach (var visual in WaypointConnectionVisuals.Children)
            {
                if (visual is WaypointConnectionVisual waypointVisual)
                {
                    waypointVisual.RenderConnection();
                }
            }

            foreach (var visual in WaypointVisuals.Children)
            {
                if (visual is WaypointVisual waypointVisual)
                {
                    waypointVisual.RenderWaypoint();
                }
            }

            foreach (var visual in XtdVisuals.Children)
            {
                if (visual is XtdVisual xtdVisual)
                {
                    xtdVisual.RenderXtd();
                }
            }
        }

        private void OnWaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PerformanceDebugging.TrackMethodCalls();

            var waypointVisuals = WaypointVisuals.Children;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        // One handler serves both position and leg type changes, so either kind of
                        // change is treated as a route change.
                        var waypointVisual = new WaypointVisual((IWaypoint)e.NewItems[i], _legsManager);
                        waypointVisual.Waypoint.OnPositionChanged += OnWaypointPositionChanged;
                        waypointVisual.Waypoint.OnLegTypeChanged += OnWaypointPositionChanged;
                        waypointVisuals.Insert(e.NewStartingIndex + i, waypointVisual);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Handlers are detached through OldItems before the visuals are removed by
                    // index, so removed waypoints no longer notify this layer.
                    foreach (var oldItem in e.OldItems)
                    {
                        ((IWaypoint)oldItem).OnPositionChanged -= OnWaypointPositionChanged;
                        ((IWaypoint)oldItem).OnLegTypeChanged -= OnWaypointPositionChanged;
                    }

                    waypointVisuals.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                    break;

                // A reset carries no list of old items, so the handlers are detached from the
                // waypoints of the visuals before these are cleared.
                case NotifyCollectionChangedAction.Reset:
                    foreach (var waypointVisual in waypointVisuals.OfType<WaypointVisual>())
                    {
                        waypointVisual.Waypoint.OnPositionChanged -= OnWaypointPositionChanged;
                        waypointVisual.Waypoint.OnLegTypeChanged -= OnWaypointPositionChanged;
                    }

                    waypointVisuals.Clear();
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();
            }

            // A route change is raised for every handled waypoint change, including a reset,
            // before the container is updated.
            _layerContainer.InvokeRouteChanged();
            _mappingContainerVisual.UpdateContainerVisuals();
        }

        private void OnWaypointPositionChanged(object sender, EventArgs e)
        {
            PerformanceDebugging.TrackMethodCalls();

            _layerContainer.InvokeRouteChanged();
            // Runs for position and leg type changes of every waypoint added through the
            // collection handler, and does the same two steps as the end of that handler.
            _mappingContainerVisual.UpdateContainerVisuals();
        }

        private void OnMainModelChanged(object sender, MainModelEventArgs e)
        {

            // The old monitor is detached first, so a replaced model no longer triggers
            // re-renders. The null checks allow the model or its monitor to be missing on either
            // side.
            if (_mainModel?.RouteChangeMonitor != null)
            {
                _mainModel.RouteChangeMonitor.RouteChanged -= OnRouteChangeMonitorRouteChanged;
            }

            _mainModel = e.MainModel;

            if (_mainModel?.RouteChangeMonitor != null)
            {
                _mainModel.RouteChangeMonitor.RouteChanged += OnRouteChangeMonitorRouteChanged;
            }
        }

        private void OnRouteChangeMonitorRouteChanged(object sender, EventArgs e)
        {
            RenderRoute();
        }

        private void OnRemoveHighlight(object sender, EventArgs args)
        {
            ResetStatus(VisualState.Highlighted);
        }

        public void ResetStatus(VisualState visualState)
        {
            // The Cast expects every child of the root to be a NonScalingVectorContainerVisual,
            // which holds because the constructor adds only those.
            foreach (var nonScalingVectorContainerVisual in _mappingContainerVisual.Children.Cast<NonScalingVectorContainerVisual>())
            {
                ResetStatus(visualState, nonScalingVectorContainerVisual);
            }
        }

        private static void ResetStatus(VisualState visualState, NonScalingVectorContainerVisual containerVisual)
        {
            foreach (var visual in containerVisual.Children)
            {
                if (visual is RouteVisual routeVisual)
                {
                    switch (visualState)
                    {
                        case VisualState.Highlighted:
                            // Each layer VisualState is mapped to the visuals' own state enum, and
                            // the AND with the complement clears only that flag while leaving any
                            // other flags set.
                            routeVisual.State &= ~ChartplannerMapping.Visuals.VisualState.Highlighted;
                            break;
                        case VisualState.Attention:
                            routeVisual.State &= ~ChartplannerMapping.Visuals.VisualState.Attention;
                            break;
                        case VisualState.Transparant:
                        case VisualState.Normal:
                        case VisualState.Selected:
                            // Only Highlighted and Attention can be reset. The other states throw,
                            // but only once a RouteVisual is reached, so a layer with no route
                            // visuals returns without an error.
                            throw new NotImplementedException();
                    }
                }
            }
        }

        private void OnRouteHitTest(object sender, EventArgs args)
        {
            _layerContainer.RouteHitTest(this, true);
        }
    }
}
