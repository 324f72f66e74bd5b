/*
 * Draws a small filled circle in the application's warning brush at the top-right corner of the
 * adorned element, and passes visibility requests on to whoever subscribed to UpdateAdorner.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Chartplanner.Helper.Utils
{
    public class BadgeAdorner : Adorner
    {
        public delegate void UpdateAdornerEventHandler(object sender, AdornerEventArgs e);

        public event UpdateAdornerEventHandler UpdateAdorner;

        /// <summary>
        /// Shift of the circle's centre from the corner; (0,0) selects the default shift in
        /// OnRender.
        /// </summary>
        private Point _offset = new Point();

        public BadgeAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        public BadgeAdorner(UIElement adornedElement, Point offset) : base(adornedElement)
        {
            _offset = offset;
        }

        /// <summary>
        /// Only raises the event; the subscriber decides what to do. HealthStatus is left at its
        /// default value.
        /// </summary>
        public void Update(UIElement uiElement, bool isVisible)
        {
            this.UpdateAdorner?.Invoke(this, new AdornerEventArgs
                {
                    Adorner = this,
                    AdornedElement = uiElement,
                    IsVisible = isVisible
                });
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var adornedElementRect = new Rect(this.AdornedElement.DesiredSize);
            this.AdornedElement.ClipToBounds = false;

            var background = Application.Current.Resources["Global.Status.Warning.Brush"] as SolidColorBrush;
            var pen = new Pen(Application.Current.Resources["Global.Status.Warning.Brush"] as SolidColorBrush, 1.5);

            // badgeSize is a radius, so the circle is 10 units across.
            const double badgeSize = 5;
            Point renderPos = adornedElementRect.TopRight;
            // Example: an element 40 wide with no offset gives centre (36, -2); offset (10, 3)
            // gives (30, -3).
            if (this._offset.X == 0 && this._offset.Y == 0)
            {
                renderPos.X -= 4;
                renderPos.Y -= 2;
            }
            else
            {
                renderPos.X -= this._offset.X;
                renderPos.Y -= this._offset.Y;
            }

            // Mouse clicks and hovering pass through the badge to the element beneath.
            this.IsHitTestVisible = false;
            drawingContext.DrawEllipse(background, pen, renderPos, badgeSize, badgeSize);
        }
    }
}
