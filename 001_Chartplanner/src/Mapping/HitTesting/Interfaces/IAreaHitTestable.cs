using System.Windows;

namespace Chartplanner.Mapping.HitTesting.Interfaces
{
    /// <summary>
    /// The AreaHitTestable interface.
    /// </summary>
    public interface IAreaHitTestable
    {
        /// <summary>
        /// The hit test area.
        /// </summary>
        /// <param name="hitTestTarget">
        /// The hit test target.
        /// </param>
        /// <param name="rect">
        /// The rect.
        /// </param>
        /// <param name="lastRect">
        /// The last rect.
        /// </param>
        void HitTestRect(HitTestTarget hitTestTarget, Rect rect, Rect lastRect);
    }
}
