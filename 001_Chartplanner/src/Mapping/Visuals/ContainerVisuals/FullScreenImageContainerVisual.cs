/*
 * Positions image layers. On each map update, every MappingVisual child gets the offset computed
 * by the base class and then updates for the current MapSize, MapCenter and scaled projected X.
 * Children of other types are left untouched.
 */
using Chartplanner.Mapping.Data;
using ChartplannerMapping.Visuals;
using System.Windows;

namespace Chartplanner.Mapping.Visuals.ContainerVisuals
{
    internal class FullScreenImageContainerVisual : MappingContainerVisual
    {
        private readonly MapView _mapView;

        public FullScreenImageContainerVisual(MapView mapView, SuspensionManager suspensionManager) :
            base(mapView, suspensionManager)
        {
            _mapView = mapView;
        }

        protected override void UpdateVisuals(Vector offset)
        {
            foreach (var ch in Children)
            {
                var mappingVisual = ch as MappingVisual;
                if (mappingVisual != null)
                {
                    mappingVisual.Offset = offset;
                    mappingVisual.UpdateVisual(_mapView.MapSize, _mapView.MapCenter, _mapView.ScaledProjectedPosition.X);
                }
            }
        }
    }
}
