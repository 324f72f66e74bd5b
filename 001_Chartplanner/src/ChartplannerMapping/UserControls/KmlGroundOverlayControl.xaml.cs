/*
 * Shows a KML ground overlay and, while animating, advances its SelectedImage once a second,
 * wrapping from the last image back to the first. Animate starts and stops that timer and disables
 * the Prev and Next controls while it runs, so manual stepping and the timer do not both change
 * the selection.
 */
using Chartplanner.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ChartplannerMapping.UserControls
{
    /// <summary>
    /// Interaction logic for KmlGroundOverlayControl.xaml
    /// </summary>
    internal partial class KmlGroundOverlayControl : UserControl
    {
        public GroundOverlay GroundOverlay { get; private set; }
        private readonly DispatcherTimer _timer;
        public KmlGroundOverlayControl(GroundOverlay groundOverlay)
        {
            InitializeComponent();
            GroundOverlay = groundOverlay;
            // The timer starts at construction, so a new control animates until Animate is set to
            // false.
            _timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 1) };
            _timer.Tick += next;
            _timer.Start();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }

        private void next(object sender, EventArgs e) =>
            GroundOverlay.SelectedImage = (GroundOverlay.SelectedImage == GroundOverlay.Images.Count() - 1) ? 0 : GroundOverlay.SelectedImage + 1;

        /// <summary>
        /// Steps back one image, wrapping from the first to the last.
        /// </summary>
        private void previous(object sender, EventArgs e) =>
            GroundOverlay.SelectedImage = (GroundOverlay.SelectedImage == 0) ? GroundOverlay.Images.Count() - 1 : GroundOverlay.SelectedImage - 1;

        public bool Animate
        {
            get => _timer.IsEnabled;
            set
            {
                // Only an actual change touches the timer and buttons, so setting the same value
                // twice has no effect.
                if (_timer.IsEnabled != value)
                {
                    _timer.IsEnabled = value;
                    Prev.IsEnabled = Next.IsEnabled = !value;
                }
            }
        }
    }
}
