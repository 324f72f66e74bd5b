/*
 * Selects items by dragging a rectangle. Each drag step hit-tests the rectangle from the drag
 * start to the mouse against the layers and asks MappingEventManager to draw it. Releasing a
 * button clears the rectangle and then selects or unselects publications. The mode keeps no state
 * of its own beyond the shared mouse data, layer container and event manager.
 */
using System.Windows;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.HitTesting;

namespace Chartplanner.Mapping.SelectionModes
{
    internal class AreaSelectionMode : ISelectionMode
    {
        private readonly MouseData _mouseData;
        private readonly LayerContainer _layerContainer;
        private readonly MappingEventManager _mappingEventManager;

        public AreaSelectionMode(MouseData mouseData, LayerContainer layerContainer,
            MappingEventManager mappingEventManager)
        {
            _mouseData = mouseData;
            _layerContainer = layerContainer;
            _mappingEventManager = mappingEventManager;
        }

        public void OnDragging(Point mousePosition, Point projectedMousePosition, bool wasPreviouslyDragging)
        {
            // Rect(Point, Point) normalizes the corners, so dragging in any direction gives a
            // rectangle with non-negative width and height.
            var rect = new Rect(mousePosition, _mouseData.DragPosition);

            // A left-button drag targets normal items; any other drag mode targets items that are
            // already selected.
            var areaHitTestTarget = _mouseData.DragMode == ChartplannerMapping.MappingControl.DragModeEnum.Left
                ? HitTestTarget.Normal
                : HitTestTarget.Selected;
            _layerContainer.AreaHitTest(areaHitTestTarget, rect);
            _mappingEventManager.InvokeDrawArea(rect);
        }

        /// <summary>
        /// No dragging or boundary check runs here, so a release after a drag still commits the
        /// selection. A point hit test then runs again at the cursor.
        /// </summary>
        public void OnLeftButtonUp(Point mousePosition, bool withinBoundary)
        {
            _mappingEventManager.InvokeClearArea();
            _mappingEventManager.InvokeSelectPublications();
            _layerContainer.PointHitTest(HitTestTarget.Both, mousePosition);
        }

        public void OnRightButtonUp(Point mousePosition, bool withinBoundary)
        {
            _mappingEventManager.InvokeClearArea();
            _mappingEventManager.InvokeUnselectPublications();
        }

        public void OnZoomToPreviousLevel(Point mousePosition)
        {
        }

        public void OnNoDragMouseMove(Point mousePosition)
        {
            
        }

        public void OnSelectionModeChanged() => _mappingEventManager.InvokeRemoveHighlight();
    }
}
