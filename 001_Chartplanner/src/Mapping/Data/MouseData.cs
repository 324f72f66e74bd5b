/*
 * Holds the mouse state for map interaction: the drag start and left-click position, the last
 * position, the drag flag and mode, and the cursor position in WGS84 coordinates, whose setter
 * notifies listeners.
 */
using System;
using System.Windows;
using ChartplannerMapping;

namespace Chartplanner.Mapping.Data
{
    class MouseData
    {
        // Fields
        private readonly int _prohibitedDragBoundary = 50;
        private Point _dragPosition;
        private Point _mouseLeftClickPosition;
        private Point _lastMousePosition;
        private Point? _mousePositionWGS84;

        // Properties
        public Point DragPosition
        {
            get => _dragPosition;
            // Setting the drag position also records it as the left-click position that
            // IsDraggingWithinBoundary measures from.
            set
            {
                _dragPosition = value;
                _mouseLeftClickPosition = value;
            }
        }

        public Point MouseLeftClickPosition => _mouseLeftClickPosition;

        public Point LastMousePosition
        {
            get => _lastMousePosition;
            set => _lastMousePosition = value;
        }

        public bool IsDragging { get; set; }

        public Point? MousePositionWGS84
        {
            get => _mousePositionWGS84;
            set
            {
                // The event fires on every assignment, even when the value is unchanged or null.
                _mousePositionWGS84 = value;
                MousePositionWGS84Changed?.Invoke(this, new EventArgs());
            }
        }

        public MappingControl.DragModeEnum DragMode { get; set; }

        // Events
        public event EventHandler MousePositionWGS84Changed;

        // Methods
        public bool IsDraggingWithinBoundary(Point mousePosition)
        {
            // Returns true only while the mouse is less than 50 units from the click on both axes.
            // From a click at (100, 100), the point (140, 160) is 60 away in Y and returns false.
            var deltaX = mousePosition.X > MouseLeftClickPosition.X
                ? mousePosition.X - MouseLeftClickPosition.X
                : MouseLeftClickPosition.X - mousePosition.X;
            var deltaY = mousePosition.Y > MouseLeftClickPosition.Y
                ? mousePosition.Y - MouseLeftClickPosition.Y
                : MouseLeftClickPosition.Y - mousePosition.Y;

            return deltaX < _prohibitedDragBoundary && deltaY < _prohibitedDragBoundary;
        }
    }
}
