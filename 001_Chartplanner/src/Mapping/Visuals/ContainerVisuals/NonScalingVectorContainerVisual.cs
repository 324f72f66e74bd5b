/*
 * Updates a tree of vector layers. The top container takes the offset computed by the base class
 * as its own Offset, then walks its children. It recurses into nested containers of the same kind
 * and asks quad-tree nodes and other mapping visuals to update for the current map size, center
 * and projected X. For each child, the first matching type test wins.
 */
using Chartplanner.Mapping.Data;
using ChartplannerMapping.Visuals;
using System.Windows;

namespace Chartplanner.Mapping.Visuals.ContainerVisuals
{
    internal class NonScalingVectorContainerVisual : MappingContainerVisual
    {
        private readonly MapView _mapView;

        public NonScalingVectorContainerVisual(MapView mapView, SuspensionManager suspensionManager) :
            base(mapView, suspensionManager)
        {
            _mapView = mapView;
        }

        protected override void UpdateVisuals(Vector offset)
        {
            UpdateNonScalingVectorVisuals(offset, _mapView.GetWrappedViewBounds(), _mapView.MapSize, _mapView.MapCenter, _mapView.ScaledProjectedPosition.X);
        }

        private void UpdateNonScalingVectorVisuals(Vector offset, Rect[] rect, double mapSize, double mapCenter, double scaledProjectedPositionX)
        {
            Offset = offset;

            foreach (var ch in Children)
            {
                if (ch is NonScalingVectorContainerVisual visual)
                {
                    // Zero offset, because a nested container already moves with its parent's
                    // Offset.
                    visual.UpdateNonScalingVectorVisuals(new Vector(0, 0), rect, mapSize, mapCenter, scaledProjectedPositionX);
                }
                else if (ch is QuadTreeNodeVisual quadTreeNodeVisual)
                {
                    quadTreeNodeVisual.UpdateNonScalingVectorVisual(mapSize, mapCenter, scaledProjectedPositionX);
                }
                else if (ch is MappingVisual mappingVisual)
                {
                    mappingVisual.UpdateVisual(mapSize, mapCenter, scaledProjectedPositionX);
                }
            }
        }
    }
}
