/*
 * Common update entry for map layers. UpdateContainerVisuals does nothing while the map view is
 * hidden, and only sets RequireVisualUpdates while visual actions are suspended. Otherwise it
 * refreshes the view bounds and passes the screen offset to the subclass's UpdateVisuals.
 */
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.Debugging;
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Mapping.Visuals.ContainerVisuals
{
    internal abstract class MappingContainerVisual : ContainerVisual
    {
        private readonly MapView _mapView;
        private readonly SuspensionManager _suspensionManager;

        public MappingContainerVisual(MapView mapView, SuspensionManager suspensionManager)
        {
            _mapView = mapView;
            _suspensionManager = suspensionManager;
        }

        public void UpdateContainerVisuals()
        {
            if (!_mapView.IsVisible)
            {
                return;
            }

            if (VisualActionsSuspender.VisualActionsSuspended)
            {
                _suspensionManager.RequireVisualUpdates = true;
                return;
            }

            PerformanceDebugging.TrackMethodCalls();

            // Subclasses read the wrapped view bounds in UpdateVisuals, so these calls must run
            // first.
            _mapView.SetViewBounds();
            _mapView.ResetWrappedViewBounds();

            // E.g. a center of (400, 300) minus a scaled position of (1000, 500) gives an offset
            // of (-600, -200).
            var offset = _mapView.Center - _mapView.ScaledProjectedPosition;
            UpdateVisuals(offset);
        }

        protected abstract void UpdateVisuals(Vector offset);
    }
}
