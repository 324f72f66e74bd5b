using System.Windows;

namespace Chartplanner.Mapping.HitTesting.Interfaces
{
    /// <summary>
    /// The PointHitTestable interface.
    /// </summary>
    public interface IPointHitTestable
    {
        /// <summary>
        /// The hit test target.
        /// </summary>
        /// <param name="hitTestTarget">
        /// The hit test target.
        /// </param>
        /// <param name="point">
        /// The point.
        /// </param>
        void HitTestTarget(HitTestTarget hitTestTarget, Point point);
    }
}
