using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Mapping.HitTesting.Interfaces
{
    /// <summary>
    /// The TopVisualHitTestable interface.
    /// </summary>
    public interface ITopVisualHitTestable
    {
        /// <summary>
        /// The hit test.
        /// </summary>
        /// <param name="point">
        /// The point.
        /// </param>
        /// <param name="hitTestResultCallback">
        /// The hit test result callback.
        /// </param>
        void HitTest(Point point, HitTestResultCallback hitTestResultCallback);
    }
}
