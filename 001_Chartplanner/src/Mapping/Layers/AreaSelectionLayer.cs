/*
 * Draws the rubber-band rectangle of an area selection as a dotted black outline and erases it
 * again. Both actions are driven only by the DrawArea and ClearArea events of the shared
 * MappingEventManager. The layer gives the map a single DrawingVisual and returns false from all
 * four hit-test lookups, so the rectangle never catches mouse hits itself.
 */
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.Debugging;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.HitTesting.Interfaces;

namespace Chartplanner.Mapping.Layers
{
    internal class AreaSelectionLayer : ILayer
    {
        /// <summary>
        /// Each RenderOpen on this visual replaces its previous drawing, so only the latest
        /// rectangle is shown.
        /// </summary>
        private readonly DrawingVisual _drawingVisual;

        public AreaSelectionLayer(MappingEventManager mappingEventManager)
        {
            _drawingVisual = new DrawingVisual();
            mappingEventManager.DrawArea += OnDrawArea;
            mappingEventManager.ClearArea += OnClearArea;
        }

        public ContainerVisual GetMappingContainerVisual() => _drawingVisual;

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

        public bool TryGetTopVisualHitTestable(out ITopVisualHitTestable topVisualHitTest)
        {
            topVisualHitTest = null;
            return false;
        }

        private void OnDrawArea(object sender, RectEventArgs args)
        {
            PerformanceDebugging.TrackMethodCalls();

            var rect = args.Rect;
            using (var drawingContext = _drawingVisual.RenderOpen())
            {
                // Guidelines half a pixel either side of each edge let WPF snap the 1-pixel dotted
                // pen to device pixels, so the outline stays sharp instead of blurring across two
                // pixel rows.
                var xValues = new[] { rect.Left - 0.5, rect.Left + 0.5, rect.Right - 0.5, rect.Right + 0.5 };
                var yValues = new[] { rect.Top - 0.5, rect.Top + 0.5, rect.Bottom - 0.5, rect.Bottom + 0.5 };

                var pen = new Pen(Brushes.Black, 1) { DashStyle = DashStyles.Dot };

                drawingContext.PushGuidelineSet(new GuidelineSet(xValues, yValues));
                drawingContext.DrawRectangle(null, pen, rect);
            }
        }

        private void OnClearArea(object sender, System.EventArgs args)
        {
            PerformanceDebugging.TrackMethodCalls();

            // Opening and disposing an empty drawing context clears the visual's content.
            using (_drawingVisual.RenderOpen())
            {
            }
        }
    }
}
