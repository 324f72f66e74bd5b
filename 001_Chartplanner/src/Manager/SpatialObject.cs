/*
 * Holds an immutable bounding rectangle, set once through the constructor.
 */
using System.Windows;

namespace Chartplanner.Manager
{
    public class SpatialObject
    {
        public SpatialObject(Rect bounds)
        {
            Bounds = bounds;
        }

        public Rect Bounds { get; }
    }
}
