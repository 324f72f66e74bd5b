/*
 * Shows a fading popup at the mouse over the map control and closes it after a delay once the
 * mouse leaves either the popup or the control. Moving back into the popup cancels the pending
 * close, and releasing a mouse button on the control closes it at once. One DispatcherTimer drives
 * the delay, and both Open and Close stop it.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using ChartplannerMapping;

namespace Chartplanner.Mapping.Data
{
    class MappingPopup : Popup
    {
        private readonly DispatcherTimer _timer;

        public MappingPopup(MappingControl mappingControl, TimeSpan closeDelay)
        {
            AllowsTransparency = true;
            Placement = PlacementMode.Mouse;
            PlacementTarget = mappingControl;
            PopupAnimation = PopupAnimation.Fade;

            // Each tick calls Close, which stops the timer, so it fires at most once per start.
            _timer = new DispatcherTimer { Interval = closeDelay };
            _timer.Tick += OnTimerTick;

            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            mappingControl.MouseLeave += OnMappingControlMouseLeave;
            mappingControl.MouseLeftButtonUp += OnMappingControlMouseButtonUp;
            mappingControl.MouseRightButtonUp += OnMappingControlMouseButtonUp;
        }

        public void Open()
        {
            IsOpen = true;
            _timer.Stop();
        }

        public void Close()
        {
            IsOpen = false;
            _timer.Stop();
        }

        public void StartCloseTimer()
        {
            _timer.Start();
        }

        protected virtual void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Stop on mouse enter
            _timer.Stop();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Start on mouse leave
            _timer.Start();
        }

        private void OnMappingControlMouseLeave(object sender, MouseEventArgs e)
        {
            // Start on mouse leave
            _timer.Start();
        }

        private void OnMappingControlMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Close on mouse button up
            Close();
        }
    }
}
