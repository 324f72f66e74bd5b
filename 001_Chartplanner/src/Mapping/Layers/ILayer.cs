using Chartplanner.Mapping.HitTesting.Interfaces;
using System.Windows.Media;

namespace Chartplanner.Mapping.Layers
{
    /// <summary>
    /// The Layer interface
    /// </summary>
    public interface ILayer
    {
        /// <summary>
        /// The get mapping container visual
        /// </summary>
        /// <returns>
        /// <see cref="ContainerVisual"/>.
        /// </returns>
        ContainerVisual GetMappingContainerVisual();

        /// <summary>
        /// The try get point hit testable.
        /// </summary>
        /// <param name="pointHitTestable">
        /// The point hit testable.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        bool TryGetPointHitTestable(out IPointHitTestable pointHitTestable);

        /// <summary>
        /// The try get area hit testable.
        /// </summary>
        /// <param name="areaHitTestable">
        /// The area hit testable.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        bool TryGetAreaHitTestable(out IAreaHitTestable areaHitTestable);

        /// <summary>
        /// The try get route hit testable.
        /// </summary>
        /// <param name="routeHitTestable">
        /// The route hit testable.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        bool TryGetRouteHitTestable(out IRouteHitTestable routeHitTestable);

        /// <summary>
        /// The try get top visual hit testable.
        /// </summary>
        /// <param name="topVisualHitTestable">
        /// The top visual hit testable.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        bool TryGetTopVisualHitTestable(out ITopVisualHitTestable topVisualHitTestable);
    }
}
