/*
 * Opens a modal pick report for the clicked map position instead of selecting anything, and
 * inherits map dragging and hover hit testing from point mode. A left click that was not a drag
 * turns the screen position into a world position. That world position and the screen position go
 * into a PickReport and its view model, which are shown in a PickReportWindow.
 */
using System.Windows;
using Chartplanner.Windows.EncViewer;

namespace Chartplanner.Mapping.SelectionModes
{
    internal class EncViewerPickReportSelectionMode : PointSelectionMode
    {
        private readonly Data.MapView _mapView;
        private readonly Data.MouseData _mouseData;

        public EncViewerPickReportSelectionMode(Data.MapView mapView, Data.MouseData mouseData,
            SelectionModeController selectionModeFactory, LayerContainer layerContainer,
            Data.MappingEventManager mappingEventManager)
            : base(mapView, mouseData, selectionModeFactory, layerContainer, mappingEventManager)
        {
            // The base class keeps its copies private, so this mode stores its own references to
            // the same map view and mouse data.
            _mapView = mapView;
            _mouseData = mouseData;
        }

        public override void OnLeftButtonUp(Point mousePosition, bool withinBoundary)
        {
            // Only dragging is checked here; withinBoundary is not consulted.
            if (_mouseData.IsDragging)
            {
                return;
            }

            var projectedMousePosition = _mapView.CalculateProjectedPosition(mousePosition);

            var pickReport = new Chartplanner.EncViewer.PickReports.PickReport(_mapView.GetWorldPosition(projectedMousePosition), mousePosition);

            var pickReportViewModel = new Chartplanner.EncViewer.PickReports.PickReportViewModel(pickReport);

            var pickReportWindow = new PickReportWindow
            {
                DataContext = pickReportViewModel
            };

            // ShowDialog blocks until the window is closed.
            pickReportWindow.ShowDialog();
        }

        /// <summary>
        /// Right clicks do nothing in this mode, replacing the base behaviour of unselecting
        /// publications.
        /// </summary>
        public override void OnRightButtonUp(Point mousePosition, bool withinBoundary)
        {
        }
    }
}
