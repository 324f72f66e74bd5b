/*
 * Walks a tree of scaling vector layers without setting any Offset itself. The offset from the
 * base class, the wrapped view bounds and the map parameters are handed down unchanged to nested
 * containers of the same kind and to quad-tree nodes, which do the positioning.
 */
using Chartplanner.Mapping.Data;
using ChartplannerMapping.Visuals;
using System;
using System.Windows;

namespace Chartplanner.Mapping.Visuals.ContainerVisuals
{
    internal class ScalingVectorContainerVisual : MappingContainerVisual
    {
        private readonly MapView _mapView;

        public ScalingVectorContainerVisual(MapView mapView, SuspensionManager suspensionManager) :
            base(mapView, suspensionManager)
        {
            _mapView = mapView;
        }

        protected override void UpdateVisuals(Vector offset)
        {
            UpdateScalingVectorVisuals(offset, _mapView.GetWrappedViewBounds(), _mapView.MapSize, _mapView.MapCenter, _mapView.ScaledProjectedPosition.X);
        }

        private void UpdateScalingVectorVisuals(Vector vector, Rect[] rect, double mapSize, double mapCenter,
            double scaledProjectedCenterX)
        {
            foreach (var ch in Children)
            {
                if (ch is ScalingVectorContainerVisual visual)
                {
                    // The vector is passed on unchanged, unlike in the non-scaling variant,
                    // because no container in this chain applies it.
                    visual.UpdateScalingVectorVisuals(vector, rect, mapSize, mapCenter, scaledProjectedCenterX);
                }
                else if (ch is QuadTreeNodeVisual quadTreeNodeVisual)
                {
                    quadTreeNodeVisual.UpdateVisuals(vector, rect, mapSize, mapCenter, scaledProjectedCenterX);
                }
                else if (ch is MappingVisual)
                {
                    throw new NotImplementedException();
                }
            }
        }
    }
}
