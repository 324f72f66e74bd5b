/*
 * Overlay layer with an empty UpdateVisuals, so map updates never reposition its children; the
 * base class still does its visibility and bounds steps.
 */
using Chartplanner.Mapping.Data;
using System.Windows;

namespace Chartplanner.Mapping.Visuals.ContainerVisuals
{
    internal class ScreenOverlayContainerVisual : MappingContainerVisual
    {
        public ScreenOverlayContainerVisual(MapView mapView, SuspensionManager suspensionManager) : 
            base(mapView, suspensionManager)
        {
        }

        protected override void UpdateVisuals(Vector offset)
        {
        }
    }
}
