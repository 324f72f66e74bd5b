/*
 * Draws a coloured status dot near the top-right of an element, with a tooltip that describes the
 * status, and asks its subscriber to act when a new status arrives. The status is fixed at
 * construction, so a change is made by the subscriber replacing the badge; Update only raises
 * UpdateAdorner with the new status. OnRender picks the brush and tooltip text from the status and
 * also attaches the mouse handlers that open and close the tooltip.
 */
using Chartplanner.Helper.Net.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Chartplanner.Helper.Utils
{
    public class TrafficColorBadge : Adorner
    {
        /// <summary>
        /// Makes the content presenter a visual child of this adorner; the presenter in turn holds
        /// the tooltip built in OnRender.
        /// </summary>
        private readonly VisualCollection _visuals;
        private readonly ContentPresenter _contentPresenter;
        private ToolTip _toolTip;

        public delegate void UpdateAdornerEventHandler(object sender, AdornerEventArgs e);

        public event UpdateAdornerEventHandler UpdateAdorner;

        public TrafficColorBadge(UIElement adornedElement, HealthStatus HealthStatus)
            : base(adornedElement)
        {
            _visuals = new VisualCollection(this);
            _contentPresenter = new ContentPresenter();
            _visuals.Add(_contentPresenter);
            this.HealthStatus = HealthStatus;                    
        }

        /// <summary>
        /// Only the constructor sets it; Update carries a new status in the event arguments without
        /// changing this value.
        /// </summary>
        public HealthStatus HealthStatus { get; private set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Attached on each render pass; the handlers only set IsOpen, so the result is the
            // same however many are attached.
            this.MouseEnter += new MouseEventHandler(this.TrafficColorBadge_MouseEnter);
            this.MouseLeave += new MouseEventHandler(this.TrafficColorBadge_MouseLeave);

            var adornedElementRect = new Rect(this.AdornedElement.DesiredSize);
            this.AdornedElement.ClipToBounds = false;

            SolidColorBrush background = null;
            Pen pen = null;
            string tooltip = "";
            // Bad uses the bad brush, Moderate the warning brush and Healthy the good brush, and a
            // Healthy badge also hides itself. Any other value returns before drawing or building
            // a tooltip.
            switch (this.HealthStatus)
            {
                case HealthStatus.Bad:
                    background = (SolidColorBrush)Application.Current.Resources["Global.Status.Bad.Brush"];
                    pen = new Pen(Application.Current.Resources["Global.Status.Bad.Brush"] as SolidColorBrush, 3);
                    tooltip = "Updates available";
                    break;
                case HealthStatus.Moderate:
                    background = (SolidColorBrush)Application.Current.Resources["Global.Status.Warning.Brush"];
                    pen = new Pen(Application.Current.Resources["Global.Status.Warning.Brush"] as SolidColorBrush, 3);
                    tooltip = "Possible updates available";                    
                    break;
                case HealthStatus.Healthy:
                    background = (SolidColorBrush)Application.Current.Resources["Global.Status.Good.Brush"];
                    pen = new Pen(Application.Current.Resources["Global.Status.Good.Brush"] as SolidColorBrush, 3);                    
                    tooltip = "All up to date";
                    this.Visibility = Visibility.Hidden;
                    break;
                default:
                    return;
            }

            _toolTip = new ToolTip
            {
                Content = tooltip
            };
            _contentPresenter.Content = _toolTip;

            // badgeSize is the radius. Example: an element 120 wide gives centre (98, 0) and a dot
            // 12 units across, with its upper half above the element.
            const double badgeSize = 6;
            Point renderPos = adornedElementRect.TopRight;
            renderPos.X -= 22;
            drawingContext.DrawEllipse(background, pen, renderPos, badgeSize, badgeSize);
        }

        private void TrafficColorBadge_MouseLeave(object sender, MouseEventArgs e)
        {
            this._toolTip.IsOpen = false;
        }

        private void TrafficColorBadge_MouseEnter(object sender, MouseEventArgs e)
        {
            this._toolTip.IsOpen = true;
        }

        public void Update(UIElement uiElement, HealthStatus healthStatus)
        {
            // IsVisible is always true here, so this path never asks the controller to hide a
            // traffic badge.
            this.UpdateAdorner?.Invoke(this, new AdornerEventArgs
            {
                Adorner = this,
                AdornedElement = uiElement,
                IsVisible = true,
                HealthStatus = healthStatus
            });
        }
    }
}
