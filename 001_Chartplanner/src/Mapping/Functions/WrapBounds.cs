/*
 * Splits a rectangle in a horizontally wrapping world of width 1 into the parts to draw. A
 * rectangle lying within 0 to 1 is returned unchanged as a single element.
 */
using System.Windows;

namespace Chartplanner.Mapping.Functions
{
    public static class WrapBounds
    {
        public static Rect[] Wrap(Rect rect)
        {
            if (rect.Left < 0)
            {
                // A rectangle wider than the world is clamped to cover the whole width, 0 to 1.
                if (rect.Left + 1 < rect.Right)
                {
                    rect.X = 0;
                    rect.Width = 1;
                }
                else
                {
                    // For example, Left -0.2 and Right 0.3 give a rect from 0 to 0.3 and a rect
                    // starting at 0.8 with width 1.
                    return new[] {
                        new Rect(0, rect.Y, rect.Right, rect.Height),
                        new Rect(rect.Left + 1, rect.Y, 1, rect.Height)};
                }
            }
            else if (rect.Right > 1)
            {
                // The same test for the right side. Left 0.6 and Right 1.3 give a rect from 0 to
                // 0.3 and a rect starting at 0.6 with width 1.
                if (rect.Right - 1 > rect.Left)
                {
                    rect.X = 0;
                    rect.Width = 1;
                }
                else
                {
                    return new[] {
                        new Rect(0, rect.Y, rect.Right - 1, rect.Height),
                        new Rect(rect.Left, rect.Y, 1, rect.Height)};
                }
            }

            return new[] { rect };
        }
    }
}
