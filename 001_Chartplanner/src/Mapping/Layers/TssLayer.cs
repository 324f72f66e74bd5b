/*
 * Shows TSS geometries on a scaling vector layer. On each main model change it builds a new quad
 * tree node visual and adds it to the container. It then fills the node with one TssVisual per
 * geometry from the data manager of a newly created DataManagerFactory. The layer takes part in no
 * hit testing, since all four Try methods return false.
 */
namespace Chartplanner.Mapping.Layers
{
    using Chartplanner.Mapping.Data;
    using Chartplanner.Mapping.EventArguments;
    using Chartplanner.Mapping.HitTesting.Interfaces;
    using Chartplanner.Mapping.Visuals;
    using Chartplanner.Mapping.Visuals.ContainerVisuals;
    using Chartplanner.Model;
    using ChartplannerMapping.Visuals;
    using System.Windows.Media;

    internal class TssLayer : ILayer
    {
        private readonly ScalingVectorContainerVisual _scalingVectorContainerVisual;

        public TssLayer(MapView mapView, SuspensionManager suspensionManager, MappingEventManager mappingEventManager)
        {
            _scalingVectorContainerVisual = new ScalingVectorContainerVisual(mapView, suspensionManager);
            mappingEventManager.MainModelChanged += OnMainModelChanged;
        }

        public ContainerVisual GetMappingContainerVisual()
        {
            return _scalingVectorContainerVisual;
        }

        public bool TryGetPointHitTestable(out IPointHitTestable pointHitTestable)
        {
            pointHitTestable = null;
            return false;
        }

        public bool TryGetAreaHitTestable(out IAreaHitTestable areaHitTestable)
        {
            areaHitTestable = null;
            return false;
        }

        public bool TryGetRouteHitTestable(out IRouteHitTestable routeHitTestable)
        {
            routeHitTestable = null;
            return false;
        }

        public bool TryGetTopVisualHitTestable(out ITopVisualHitTestable topVisualHitTest)
        {
            topVisualHitTest = null;
            return false;
        }

        private void OnMainModelChanged(object sender, MainModelEventArgs args)
        {
            // A Rect built from only a Size starts at the origin, so this node spans (0,0) to
            // (1,1); the 64 is passed on to QuadTreeNodeVisual as is.
            var quadTreeNodeVisual = new QuadTreeNodeVisual(new System.Windows.Rect(new System.Windows.Size(1, 1)), 64);

            // The container is not cleared first, so a node from an earlier model change stays
            // beside the new one.
            _scalingVectorContainerVisual.Children.Add(quadTreeNodeVisual);

            var dataManagerFactory = new DataManagerFactory();
            foreach (var geometry in dataManagerFactory.DataManager.GetTSS())
            {
                quadTreeNodeVisual.AddMappingVisualChild(new TssVisual(geometry));
            }
        }
    }
}
