using System.Windows;

namespace Chartplanner.Mapping.SelectionModes
{
    /// <summary>
    /// The SelectionMode interface.
    /// </summary>
    public interface ISelectionMode
    {
        /// <summary>
        /// The on dragging.
        /// </summary>
        /// <param name="mousePosition">
        /// The mouse position.
        /// </param>
        /// <param name="projectedMousePosition">
        /// The projected mouse position.
        /// </param>
        /// <param name="wasPreviouslyDragging">
        /// The was previously dragging.
        /// </param>
        void OnDragging(Point mousePosition, Point projectedMousePosition, bool wasPreviouslyDragging);

        /// <summary>
        /// The on left button up.
        /// </summary>
        /// <param name="mousePosition">
        /// The mouse position.
        /// </param>
        /// <param name="withinBoundary">
        /// The within boundary.
        /// </param>
        void OnLeftButtonUp(Point mousePosition, bool withinBoundary);

        /// <summary>
        /// The on right button up.
        /// </summary>
        /// <param name="mousePosition">
        /// The mouse position.
        /// </param>
        /// <param name="withinBoundary">
        /// The within boundary.
        /// </param>
        void OnRightButtonUp(Point mousePosition, bool withinBoundary);

        /// <summary>
        /// The on zoom to previous level.
        /// </summary>
        /// <param name="mousePosition">
        /// The mouse position.
        /// </param>
        void OnZoomToPreviousLevel(Point mousePosition);

        /// <summary>
        /// The on no drag mouse move.
        /// </summary>
        /// <param name="mousePosition">
        /// The mouse position.
        /// </param>
        void OnNoDragMouseMove(Point mousePosition);

        /// <summary>
        /// The on selection mode changed.
        /// </summary>
        void OnSelectionModeChanged();
    }
}
