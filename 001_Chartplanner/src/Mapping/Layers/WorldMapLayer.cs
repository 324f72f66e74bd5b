/*
 * Supplies the base map as tiles through a TilingContainerVisual fed by BaseMapProvider.Instance.
 * Each TryGet method returns false, so the layer offers no hit testing.
 */
#region

using ChartplannerMapping.TileProviders;
using ChartplannerMapping.Visuals;
using Chartplanner.Resources.Themes;
using Chartplanner.Mapping.Data;

#endregion

namespace Chartplanner.Mapping.Layers
{
    internal class WorldMapLayer : ILayer
    {
        private readonly TilingContainerVisual _tilingContainerVisual;

        /// <summary>
        /// The tiling visual is registered with AppThemeControlManager as soon as it is created,
        /// before GetMappingContainerVisual can hand it out.
        /// </summary>
        public WorldMapLayer(MapView mapView, SuspensionManager suspensionManager)
        {
            _tilingContainerVisual = new TilingContainerVisual(BaseMapProvider.Instance, mapView, suspensionManager);
            AppThemeControlManager.Register(_tilingContainerVisual);
        }

        public System.Windows.Media.ContainerVisual GetMappingContainerVisual()
        {
            return _tilingContainerVisual;
        }

        public bool TryGetPointHitTestable(out HitTesting.Interfaces.IPointHitTestable pointHitTestable)
        {
            pointHitTestable = null;
            return false;
        }

        public bool TryGetAreaHitTestable(out HitTesting.Interfaces.IAreaHitTestable areaHitTestable)
        {
            areaHitTestable = null;
            return false;
        }
        public bool TryGetRouteHitTestable(out HitTesting.Interfaces.IRouteHitTestable routeHitTestable)
        {
            routeHitTestable = null;
            return false;
        }

        public bool TryGetTopVisualHitTestable(out HitTesting.Interfaces.ITopVisualHitTestable topVisualHitTest)
        {
            topVisualHitTest = null;
            return false;
        }
    }
}
