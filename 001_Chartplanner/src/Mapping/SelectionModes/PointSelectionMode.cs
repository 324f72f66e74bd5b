/*
 * The default selection mode. Dragging pans the map, moving the mouse without a drag re-runs a
 * point hit test at the cursor, and releasing a button acts on the layer container's
 * LastHitMappingVisual. A click on a KML placemark or a contextual layer part calls its OnClick,
 * and a click on a route visual switches the controller to route selection mode. Other left or
 * right clicks select or unselect publications and then hit-test again at the click point.
 */
using System.Windows;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.HitTesting;
using ChartplannerMapping.Visuals;

namespace Chartplanner.Mapping.SelectionModes
{
    internal class PointSelectionMode : ISelectionMode
    {
        private readonly MapView _mapView;
        private readonly MouseData _mouseData;
        /// <summary>
        /// This is the controller that created the mode; it is used here to switch into route
        /// selection mode.
        /// </summary>
        private readonly SelectionModeController _selectionModeController;
        private readonly LayerContainer _layerContainer;
        private readonly MappingEventManager _mappingEventManager;

        public PointSelectionMode(MapView mapView, MouseData mouseData, SelectionModeController selectionModeFactory, 
            LayerContainer layerContainer, MappingEventManager mappingEventManager)
        {
            _mapView = mapView;
            _mouseData = mouseData;
            _selectionModeController = selectionModeFactory;
            _layerContainer = layerContainer;
            _mappingEventManager = mappingEventManager;
        }

        public void OnDragging(Point mousePosition, Point projectedMousePosition, bool wasPreviouslyDragging)
        {
            // Pans by the screen-space distance the mouse has moved since the last recorded
            // position.
            _mapView.DragMap(mousePosition - _mouseData.LastMousePosition);
        }

        public virtual void OnLeftButtonUp(Point mousePosition, bool withinBoundary)
        {
            // Releases that end a drag or fall outside the map boundary are ignored.
            if (IsDraggingFinished(withinBoundary))
            {
                return;
            }

            // The visual recorded by the most recent hit test decides what the click does. A null
            // value matches no type pattern and falls to the default branch.
            var mappingVisual = _layerContainer.LastHitMappingVisual;

            switch (mappingVisual)
            {
                case KmlPlacemarkVisual visual:
                {
                    visual.Placemark.OnClick();
                    break;
                }
                case ContextualLayerPartVisual visual:
                {
                    visual.ContextualLayerPart.OnClick();
                    break;
                }
                case RouteVisual _:
                    // The controller builds a new RouteSelectionMode and raises
                    // SelectionModeChanged; this click selects nothing.
                    _selectionModeController.SetRouteSelectionMode();
                    break;
                default:
                    _mappingEventManager.InvokeSelectPublications();
                    _layerContainer.PointHitTest(HitTestTarget.Both, mousePosition);
                    break;
            }
        }

        public virtual void OnRightButtonUp(Point mousePosition, bool withinBoundary)
        {
            if (IsDraggingFinished(withinBoundary))
            {
                return;
            }
            _mappingEventManager.InvokeUnselectPublications();
            _layerContainer.PointHitTest(HitTestTarget.Both, mousePosition);
        }

        public void OnZoomToPreviousLevel(Point mousePosition)
        {
            // The map has moved, so the hit test is repeated at the cursor.
            _layerContainer.PointHitTest(HitTestTarget.Both, mousePosition);
        }

        public void OnNoDragMouseMove(Point mousePosition)
        {
            _layerContainer.PointHitTest(HitTestTarget.Both, mousePosition);
        }

        public void OnSelectionModeChanged()
        {
            _mappingEventManager.InvokeRemoveHighlight();
            _layerContainer.UpdateHighlightsAndTooltips();
        }

        private bool IsDraggingFinished(bool withinBoundary)
        {
            return _mouseData.IsDragging || !withinBoundary;
        }
    }
}
