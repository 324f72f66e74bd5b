/*
 * Edits the route in the main model with the mouse. Left-dragging a waypoint moves it, and other
 * drags pan the map. A left click opens a waypoint's edit window, inserts a waypoint on a clicked
 * leg, or appends one to the route; a right click on a waypoint removes it. Every decision reads
 * the layer container's LastHitMappingVisual. World positions come from projecting the screen
 * point and converting it through the map view.
 */
using System.Linq;
using System.Windows;
using Chartplanner.Manager.Settings;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.HitTesting;
using ChartplannerMapping.Visuals;
using Chartplanner.Model;

namespace Chartplanner.Mapping.SelectionModes
{
    internal class RouteSelectionMode : ISelectionMode
    {
        private readonly IMainModel _mainModel;
        private readonly MapView _mapView;
        private readonly MouseData _mouseData;
        private readonly LayerContainer _layerContainer;
        private readonly MappingEventManager _mappingEventManager;

        public RouteSelectionMode(IMainModel mainModel, MapView mapView, MouseData mouseData, 
            LayerContainer layerContainer, MappingEventManager mappingEventManager)
        {
            _mainModel = mainModel;
            _mapView = mapView;
            _mouseData = mouseData;
            _layerContainer = layerContainer;
            _mappingEventManager = mappingEventManager;
        }

        public void OnDragging(Point mousePosition, Point projectedMousePosition, bool wasPreviouslyDragging)
        {
            // Only a left drag with a waypoint as the last hit moves that waypoint to the world
            // position under the cursor, and wasPreviouslyDragging is passed to the model
            // unchanged. Any other drag pans the map.
            if (_mouseData.DragMode == ChartplannerMapping.MappingControl.DragModeEnum.Left && 
                _layerContainer.LastHitMappingVisual != null)
            {
                if (_layerContainer.LastHitMappingVisual is WaypointVisual waypointVisual)
                {
                    _mainModel.ChangeWaypointPosition(waypointVisual.Waypoint, _mapView.GetWorldPosition(projectedMousePosition),
                        wasPreviouslyDragging);
                    return;
                }
            }
            _mapView.DragMap(mousePosition - _mouseData.LastMousePosition);
        }

        public void OnLeftButtonUp(Point mousePosition, bool withinBoundary)
        {
            if (IsDraggingFinished(withinBoundary))
            {
                return;
            }

            // The position is projected once up front, because both the leg-insert branch and the
            // append branch need the world position of the click.
            var projectedMousePosition = _mapView.CalculateProjectedPosition(mousePosition);

            if (_layerContainer.LastHitMappingVisual != null)
            {
                // A waypoint hit takes priority over a leg hit, and both take priority over
                // appending.
                if (_layerContainer.LastHitMappingVisual is WaypointVisual waypointVisual)
                {
                    _mappingEventManager.InvokeShowWaypointEditWindow(waypointVisual, _mainModel);
                    return;
                }
            }

            if (_layerContainer.LastHitMappingVisual != null)
            {
                if (_layerContainer.LastHitMappingVisual is LegVisual legVisual)
                {
                    var leg = legVisual.Leg;
                    // The new waypoint is inserted at the index of the leg's To waypoint and
                    // copies the leg type and speed of the leg's From waypoint. Example: for route
                    // A, B, C and a click on leg B to C, the index is 2 and the new waypoint takes
                    // B's leg type and speed.
                    var legIndex = _mainModel.Route.Waypoints.IndexOf(leg.To);
                    var waypoint = new Waypoint(_mapView.GetWorldPosition(projectedMousePosition), leg.From.LegType, leg.From.Speed);
                    _mainModel.InsertWaypoint(legIndex, waypoint);
                    return;
                }
            }

            // An empty route yields null here, and a route of one waypoint has no second-to-last
            // waypoint.
            var lastWaypoint = _mainModel.Route.Waypoints.LastOrDefault();
            var secondToLastWaypoint = _mainModel.Route.Waypoints.Count > 1
                ? _mainModel.Route.Waypoints[_mainModel.Route.Waypoints.Count - 2]
                : null;
            var newWaypoint = new Waypoint(_mapView.GetWorldPosition(projectedMousePosition),
                VesselSettingsManager.GetSetting(v => v.DefaultLegType),
                VesselSettingsManager.GetSetting(v => v.DefaultSpeed));

            // Appending copies the previous last waypoint's turn radius to the new one and gives
            // that previous waypoint the leg type and speed of the waypoint before it. The new
            // waypoint keeps the vessel default leg type and speed. Example: with A at speed 5 and
            // B at speed 8, clicking empty water adds C at the default speed and sets B to 5.
            if (lastWaypoint != null)
            {
                newWaypoint.TurnRadius = lastWaypoint.TurnRadius;

                if (secondToLastWaypoint != null)
                {
                    lastWaypoint.LegType = secondToLastWaypoint.LegType;
                    lastWaypoint.Speed = secondToLastWaypoint.Speed;
                }
            }
            else
            {
                // The first waypoint of a route takes the default turn radius from the vessel
                // settings.
                newWaypoint.TurnRadius = VesselSettingsManager.GetSetting(v => v.DefaultTurnRadius);
            }

            _mainModel.AddWaypoint(newWaypoint);
        }

        public void OnRightButtonUp(Point mousePosition, bool withinBoundary)
        {
            if (IsDraggingFinished(withinBoundary))
            {
                return;
            }
            // A right click on anything other than a waypoint does nothing.
            if (_layerContainer.LastHitMappingVisual != null)
            {
                if (_layerContainer.LastHitMappingVisual is WaypointVisual waypointVisual)
                {
                    _mainModel.RemoveWaypoint(waypointVisual.Waypoint);
                }
            }
        }

        public void OnZoomToPreviousLevel(Point mousePosition)
        {
        }

        public void OnNoDragMouseMove(Point mousePosition)
        {
            
        }

        public void OnSelectionModeChanged() => _layerContainer.InvokeRouteChanged();

        private bool IsDraggingFinished(bool withinBoundary)
        {
            return _mouseData.IsDragging || !withinBoundary;
        }
    }
}
