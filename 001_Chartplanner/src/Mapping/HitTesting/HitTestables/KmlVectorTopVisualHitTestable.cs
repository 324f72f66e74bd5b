/*
 * Hit tests the KML vector layer for tooltips. Before each test it clears the Highlighted flag
 * from every mapping visual in the layer's quad trees. It then runs a WPF point hit test on the
 * layer's container visual and hands each hit to the caller's callback. This class sets no flag
 * itself.
 */
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Functions;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Layers;
using ChartplannerMapping.Visuals;

namespace Chartplanner.Mapping.HitTesting.HitTestables
{
    internal class KmlVectorTopVisualHitTestable : ITopVisualHitTestable
    {
        private readonly KmlVectorLayer _kmlVectorLayer;

        public KmlVectorTopVisualHitTestable(KmlVectorLayer kmlVectorLayer)
        {
            _kmlVectorLayer = kmlVectorLayer;
        }

        public void HitTest(Point point, HitTestResultCallback hitTestResultCallback)
        {
            ResetStatus(Functions.VisualState.Highlighted);

            // The point is shifted by the container's Offset into the container's own coordinates.
            // For example, point (100,50) with offset (20,10) is tested at (80,40).
            VisualTreeHelper.HitTest(_kmlVectorLayer.GetMappingContainerVisual(), null, hitTestResultCallback,
                new PointHitTestParameters(point - _kmlVectorLayer.GetMappingContainerVisual().Offset));
        }

        private void ResetStatus(Functions.VisualState visualState)
        {
            foreach (var visual in _kmlVectorLayer.KmlVisuals.Values)
            {
                ResetStatus(visualState, visual);
            }
        }

        private static void ResetStatus(Functions.VisualState visualState, ChartplannerMapping.Visuals.QuadTreeNodeVisual quadTreeNodeVisual)
        {
            // Walks the quad tree depth first: nested nodes are recursed into, and every other
            // child must be a MappingVisual or the cast throws.
            foreach (Visual child in quadTreeNodeVisual.Children)
            {
                if (child is ChartplannerMapping.Visuals.QuadTreeNodeVisual quadTreeNode)
                {
                    ResetStatus(visualState, quadTreeNode);
                }
                else
                {
                    var mappingVisual = (MappingVisual)child;

                    // Clears only the flag matching the requested state and leaves the other flags
                    // as they are. Any other state value throws.
                    switch (visualState)
                    {
                        case Functions.VisualState.Highlighted:
                            mappingVisual.State &= ~ChartplannerMapping.Visuals.VisualState.Highlighted;
                            break;
                        case Functions.VisualState.Attention:
                            mappingVisual.State &= ~ChartplannerMapping.Visuals.VisualState.Attention;
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException(nameof(visualState));
                    }
                }
            }
        }
    }
}
