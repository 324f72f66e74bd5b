/*
 * Draws one screen-anchored overlay into a WPF DrawingVisual, once, from the constructor. The
 * constructor stores the overlay, the render area size and a minimum offset, then calls Render.
 * Render turns the overlay's anchor and units into a top-left pixel position and clamps it into
 * the area. It then draws the overlay's images or, when it has none, a styled box with an optional
 * name label.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Model;

namespace ChartplannerMapping.Visuals
{
    internal class KmlScreenOverlayVisual : DrawingVisual
    {
        private readonly Size _screenSize;
        public ScreenOverlay ScreenOverlay { get; private set; }
        /// <summary>
        /// Smallest allowed left and top position. The clamps in Render apply it after the
        /// right-edge clamp, so it wins when the overlay is wider than the room left.
        /// </summary>
        private Size _offset;
        private static readonly Typeface _typeFace = new Typeface("Tahoma");
        /// <summary>
        /// Label text is built on the first Render and reused afterwards, keeping the font size and
        /// brush the label style had at that moment.
        /// </summary>
        private FormattedText _formattedText;

        internal KmlScreenOverlayVisual(ScreenOverlay screenOverlay, Size renderSize, Size offset)
        {
            ScreenOverlay = screenOverlay;
            _screenSize = renderSize;
            _offset = offset;
            // The visual's content is produced by this call, so it shows the overlay as it was
            // when constructed.
            Render();
        }

        [Obsolete]
        private void Render()
        {
            using (var context = RenderOpen())
            {
                // Worked x cases for an 800-wide area, a 100-wide overlay and anchor X 10:
                // InsetPixels measures from the right edge, giving 800 - (10 + 100) = 690. The
                // default branch gives 10 + 85 = 95. Fraction with anchor 0.5 gives 400, which
                // puts the overlay's left edge, not its centre, at mid-width.
                double y = 0;
                // y grows downward here, so bottom-up anchors are turned into top-edge positions.
                // For a 600-high area, a 50-high overlay and a Fraction anchor of 0.25, y = 600 -
                // (150 + 50) = 400. InsetPixels measures from the top plus 85, and the default
                // measures Y pixels up from the bottom edge.
                double x = 0;
                // x based on horizontal alignment (left, centered, right)
                if (ScreenOverlay.ScreenPosition.XUnit == OffsetUnit.Fraction)
                    x = _screenSize.Width * ScreenOverlay.ScreenPosition.LowerLeftAnchorPoint.X;
                else if (ScreenOverlay.ScreenPosition.XUnit == OffsetUnit.InsetPixels)
                    x = _screenSize.Width - (ScreenOverlay.ScreenPosition.LowerLeftAnchorPoint.X + ScreenOverlay.Size.Width);
                else // left
                    x = ScreenOverlay.ScreenPosition.LowerLeftAnchorPoint.X + 85;

                // y based on vertical alignment (bottom, center, top)
                if (ScreenOverlay.ScreenPosition.YUnit == OffsetUnit.Fraction)
                    y = _screenSize.Height - ((_screenSize.Height * ScreenOverlay.ScreenPosition.LowerLeftAnchorPoint.Y) + ScreenOverlay.Size.Height);
                else if (ScreenOverlay.ScreenPosition.YUnit == OffsetUnit.InsetPixels)
                    y = (ScreenOverlay.ScreenPosition.LowerLeftAnchorPoint.Y + 85);
                else // bottom
                    y = _screenSize.Height - ScreenOverlay.ScreenPosition.LowerLeftAnchorPoint.Y - ScreenOverlay.Size.Height;

                // make sure this is not to the outside border
                if (x > _screenSize.Width - ScreenOverlay.Size.Width)
                    x = _screenSize.Width - ScreenOverlay.Size.Width;

                // better to in the inside border
                if (x < _offset.Width)
                    x = _offset.Width;

                // make sure this is not above the outside border  
                if (y > _screenSize.Height)
                    y = _screenSize.Height - ScreenOverlay.Size.Height;

                // better to in the inside border
                if (y < _offset.Height)
                    y = _offset.Height;

                // The size is the overlay's own size, unscaled; only the position depends on the
                // render area.
                var rect = new Rect(x, y, ScreenOverlay.Size.Width, ScreenOverlay.Size.Height);
                if (ScreenOverlay.Images != null)
                {
                    // Every image is drawn into the same rect, so several images stack on top of
                    // each other.
                    foreach (var image in ScreenOverlay.Images)
                    {
                        // Each image pushes its own rotation and pops it after drawing.
                        if (ScreenOverlay.Rotation != 0f)
                            context.PushTransform(new RotateTransform(ScreenOverlay.Rotation, rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2)));
                        context.DrawImage(image, rect);
                        // Popping only when a transform was pushed keeps push and pop balanced
                        // within the context.
                        if (ScreenOverlay.Rotation != 0f)
                            context.Pop();
                    }
                }

                else
                {
                    // Without images the overlay becomes a filled, outlined box drawn with the
                    // polygon brush and line pen of its style.
                    context.DrawRectangle(ScreenOverlay.Style.PolyStyle.Brush, ScreenOverlay.Style.LineStyle.Pen, rect);

                    // A label scale of zero or less hides the name. Otherwise the font size is 10
                    // times the scale, so a scale of 1.5 gives 15.
                    if (ScreenOverlay.Style.LabelStyle.Scale > 0)
                    {
                        if (_formattedText == null)
                            _formattedText = new FormattedText(ScreenOverlay.Name, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeFace, 10 * ScreenOverlay.Style.LabelStyle.Scale, ScreenOverlay.Style.LabelStyle.Brush);
                        // The label is anchored at the box's top-left corner.
                        context.DrawText(_formattedText, rect.TopLeft);
                    }
                }
            }
        }
    }
}
