using System.Windows.Media;

namespace Chartplanner.Mapping.HitTesting.Interfaces
{
    /// <summary>
    /// The RouteHitTestable interface.
    /// </summary>
    public interface IRouteHitTestable
    {
        /// <summary>
        /// Hit test the waypoints.
        /// </summary>
        /// <param name="waypointVisuals">
        /// The waypoint visuals.
        /// </param>
        /// <param name="legVisuals">
        /// The leg visuals.
        /// </param>
        /// <param name="onlyVisibleLayers">
        /// The only visible layers.
        /// </param>
        void HitTestWayPointVisual(
            ContainerVisual waypointVisuals,
            ContainerVisual legVisuals,
            bool onlyVisibleLayers);
    }
}
