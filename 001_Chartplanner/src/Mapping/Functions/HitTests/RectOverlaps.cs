/*
 * Extension methods for rectangle containment, overlap and disjointness. All edge comparisons are
 * inclusive, so rectangles that share an edge count as containing or overlapping.
 */
using System.Windows;

namespace Chartplanner.Mapping.Functions.HitTests
{
    public static class RectOverlaps
    {
        public static bool Contains(this Rect rect1, Rect rect2)
        {
            // True when all four edges of rect2 lie within rect1, edges included.
            return (rect1.Top <= rect2.Top && rect1.Bottom >= rect2.Top) && (rect1.Top <= rect2.Bottom && rect1.Bottom >= rect2.Bottom)
                && (rect1.Left <= rect2.Left && rect1.Right >= rect2.Left) && (rect1.Left <= rect2.Right && rect1.Right >= rect2.Right);
        }

        /// <summary>
        /// Inclusive on every side, so a point exactly on an edge is contained.
        /// </summary>
        public static bool ContainsPoint(this Rect rect1, Point point)
        {
            return ((rect1.Top <= point.Y && rect1.Bottom >= point.Y))
                && ((rect1.Left <= point.X && rect1.Right >= point.X));
        }

        /// <summary>
        /// Tests only corners, so a cross-shaped overlap where no corner lies inside returns false.
        /// Disjoint compares edges instead for this reason.
        /// </summary>
        public static bool Overlaps(this Rect rect1, Rect rect2)
        {
            return rect1.ContainsPoint(rect2.TopLeft)
                || rect1.ContainsPoint(rect2.TopRight)
                || rect1.ContainsPoint(rect2.BottomLeft)
                || rect1.ContainsPoint(rect2.BottomRight);
        }

        public static bool Disjoint(this Rect rect1, Rect rect2)
        {
            // Strict comparisons, so two rectangles that only touch along an edge are not
            // disjoint.
            return rect1.Right < rect2.Left || rect2.Right < rect1.Left
                || rect1.Bottom < rect2.Top || rect2.Bottom < rect1.Top;
        }

        public static bool Within(this Rect rect1, Rect rect2)
        {
            // Called as a static method so that this implementation runs, not the instance method
            // Rect.Contains.
            return RectOverlaps.Contains(rect2, rect1);
        }
    }
}
