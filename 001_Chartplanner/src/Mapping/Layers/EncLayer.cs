/*
 * Shows a rendered ENC chart image full-screen on the map and keeps it in step with the map view.
 * A size change rebuilds the single EncViewerVisual child and resizes the EncViewerRenderer.
 * Position, zoom, settings, visual-update, ENC-install and permit-install events all go through
 * UpdateEncLayer, which turns the view's screen corners into a geographic rectangle for the
 * renderer and then calls Render. Render produces a bitmap and hands it to the visual on the
 * dispatcher, unless the layer is disabled or visual actions are suspended. The layer takes part
 * in no hit testing.
 */
using System.Windows;
using System.Windows.Media;
using Chartplanner.EncViewer;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.HitTesting;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Visuals;
using Chartplanner.Mapping.Visuals.ContainerVisuals;
using Chartplanner.Resources.Themes;
using ContainerVisual = System.Windows.Media.ContainerVisual;
using SizeChangedEventArgs = Chartplanner.Mapping.EventArguments.SizeChangedEventArgs;

namespace Chartplanner.Mapping.Layers
{
    internal class EncLayer : ILayer, IThemeHandler
    {
        private readonly FullScreenImageContainerVisual _fullScreenImageContainerVisual;
        private readonly MapView _mapView;
        private readonly SuspensionManager _suspensionManager;
        private readonly EncViewerRenderer _encViewerRenderer;

        private bool _isEnabled;
        /// <summary>
        /// Holds the last size reported by SizeChanged, kept while the layer is disabled so that
        /// enabling can build the visual at that size. It stays zero by zero until the first
        /// SizeChanged arrives.
        /// </summary>
        private Size _renderSize;

        public EncLayer(MapView mapView, SuspensionManager suspensionManager, MappingEventManager mappingEventManager)
        {
            _fullScreenImageContainerVisual = new FullScreenImageContainerVisual(mapView, suspensionManager);
            _encViewerRenderer = new EncViewerRenderer();
            _mapView = mapView;
            _suspensionManager = suspensionManager;

            mappingEventManager.SizeChanged += OnSizeChanged;
            mappingEventManager.PositionChanged += OnPositionChanged;
            mappingEventManager.ZoomLevelChanged += OnZoomLevelChanged;
            mappingEventManager.EncViewerSettingsChanged += OnEncViewerSettingsChanged;
            mappingEventManager.UpdatingVisuals += OnUpdatingVisuals;

            var sencManager = EncViewerLibrary.GetSencManager();
            sencManager.EncsInstalled += OnEncsInstalled;
            sencManager.PermitsInstalled += OnPermitsInstalled;

            AppThemeControlManager.Register(this);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // The flag is set before SetRenderSize is called, because that method returns
                // early while IsEnabled is false. Enabling then rebuilds the visual at the stored
                // size and renders it.
                _isEnabled = value;

                if (_isEnabled)
                {
                    SetRenderSize(_renderSize);
                    UpdateEncLayer();
                }
                else
                {
                    // Disabling drops the EncViewerVisual. Render's IsEnabled check keeps it from
                    // reading Children[0] while the collection is empty.
                    _fullScreenImageContainerVisual.Children.Clear();
                }
            }
        }

        public ContainerVisual GetMappingContainerVisual() => _fullScreenImageContainerVisual;

        public bool TryGetPointHitTestable(out IPointHitTestable pointHitTestable)
        {
            pointHitTestable = null;
            return false;
        }

        public bool TryGetAreaHitTestable(out IAreaHitTestable areaHitTestable)
        {
            areaHitTestable = null;
            return false;
        }

        public bool TryGetRouteHitTestable(out IRouteHitTestable routeHitTestable)
        {
            routeHitTestable = null;
            return false;
        }

        public bool TryGetTopVisualHitTestable(out ITopVisualHitTestable topVisualHitTestable)
        {
            topVisualHitTestable = null;
            return false;
        }

        public void UpdateTheme()
        {
            // A theme change re-renders at the current geographic rectangle without recomputing
            // that rectangle.
            _encViewerRenderer.SetTheme();
            Render();
        }

        public void Render()
        {
            if (!_isEnabled)
            {
                return;
            }

            // While visual actions are suspended, the frame is skipped and the suspension manager
            // is flagged that visual updates are required.
            if (VisualActionsSuspender.VisualActionsSuspended)
            {
                _suspensionManager.RequireVisualUpdates = true;
                return;
            }

            // The bitmap is rendered on the calling thread; only handing it to the visual goes
            // through the dispatcher. Invoke runs synchronously, and the step is skipped when
            // there is no current Application or dispatcher. Children[0] must be the
            // EncViewerVisual added by SetRenderSize.
            var bitmapImage = _encViewerRenderer.Render();

            Application.Current?.Dispatcher?.Invoke(() =>
            {
                (_fullScreenImageContainerVisual.Children[0] as EncViewerVisual)
                    .Render(bitmapImage);
            });
        }

        private void SetRenderSize(Size renderSize)
        {
            _renderSize = renderSize;

            if (!IsEnabled)
            {
                return;
            }

            // A fresh EncViewerVisual covering (0,0) to the new size replaces the old one, and the
            // renderer is resized to match before UpdateEncLayer draws.
            _fullScreenImageContainerVisual.Children.Clear();
            _encViewerRenderer.SetSize(_renderSize);
            var encViewerVisual = new EncViewerVisual(new Rect(0, 0, _renderSize.Width, _renderSize.Height));
         
            _fullScreenImageContainerVisual.Children.Add(encViewerVisual);
            UpdateEncLayer();
        }

        private void SetPositionAndScale(Rect geographicRect)
        {
            _encViewerRenderer.SetGeographicRect(geographicRect);
        }

        #region Eventhandler
        private void OnSizeChanged(object sender, SizeChangedEventArgs e) => SetRenderSize(e.NewSize);

        private void OnPositionChanged(object sender, System.EventArgs e) => UpdateEncLayer();
        private void OnZoomLevelChanged(object sender, System.EventArgs e) => UpdateEncLayer();
        private void OnEncViewerSettingsChanged(object sender, System.EventArgs e) => UpdateEncLayer();
        private void OnUpdatingVisuals(object sender, System.EventArgs e) => UpdateEncLayer();

        private void OnEncsInstalled(object sender, System.EventArgs e) => UpdateEncLayer();
        private void OnPermitsInstalled(object sender, System.EventArgs e) => UpdateEncLayer();

        #endregion
        private void UpdateEncLayer()
        {
            // The view's top-left and bottom-right screen corners are projected and then converted
            // to world positions. Rect(Point, Point) builds the smallest rectangle containing both
            // points, so the corners may come back in either order along each axis.
            var topLeft = _mapView.CalculateProjectedPosition(new Point(0, 0));
            var bottomRight = _mapView.CalculateProjectedPosition(new Point(_mapView.ActualWidth, _mapView.ActualHeight));
            var topLeftGeographic = _mapView.GetWorldPosition(topLeft);
            var bottomRightGeographic = _mapView.GetWorldPosition(bottomRight);

            // The renderer's rectangle is updated even while the layer is disabled; only Render
            // stops early.
            SetPositionAndScale(new Rect(topLeftGeographic, bottomRightGeographic));
            Render();
        }
    }
}
