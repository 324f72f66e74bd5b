/*
 * Draws a projected area as a filled shape in a theme brush, with no outline. The constructor
 * projects the geometry once with MercatorProjection and registers for theme changes. Render
 * scales the projected geometry to the current pixel scale, drawing rectangles directly and paths
 * as rebuilt StreamGeometry with duplicate pixels dropped. UpdateTheme re-renders, so the brush is
 * looked up again.
 */
using Chartplanner.Resources.Themes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ChartplannerMapping.Visuals
{
    public class TssVisual : MappingVisual, IThemeHandler
    {
        private readonly Geometry _projectedGeometry;

        public TssVisual(Geometry geometry)
        {
            _projectedGeometry = MercatorProjection.Project(geometry);

            AppThemeControlManager.Register(this);
        }

        public void UpdateTheme()
        {
            Render();
        }

        /// <summary>
        /// Looked up in the application resources on every access, so after a theme switch the next
        /// Render uses the new brush.
        /// </summary>
        private Brush _brush => (Brush)Application.Current.Resources["ChartsTab.TssLayer.Brush"];

        public override Rect Bounds => _projectedGeometry.Bounds;

        /// <summary>
        /// Wraps the single projected geometry in a new array on each access.
        /// </summary>
        internal override Geometry[] ProjectedCoverage => new[] { _projectedGeometry };

        protected override void Render()
        {
            var scaled = Bounds;
            scaled.Scale(_scale, _scale);
            // The horizontal centre of the scaled bounds, stored in ScaledProjectedCenterX.
            ScaledProjectedCenterX = scaled.X + 0.5 * scaled.Width;
            using (var context = RenderOpen())
                Render(context, _brush, null, _projectedGeometry, _scale);
        }

        /// <summary>
        /// Static, with the scale passed in explicitly; geometry kinds other than rectangles and
        /// paths draw nothing.
        /// </summary>
        private static void Render(DrawingContext context, Brush brush, Pen pen, Geometry geometry, double scale)
        {
            if (geometry is RectangleGeometry)
            {
                var rect = geometry.Bounds;
                rect.Scale(scale, scale);
                context.DrawRectangle(brush, pen, rect);
            }
            else if (geometry is PathGeometry pathGeometry)
            {
                var streamGeometry = new StreamGeometry();
                using (var ctx = streamGeometry.Open())
                {
                    foreach (var pathFigure in pathGeometry.Figures)
                    {
                        var startPoint = pathFigure.StartPoint;
                        startPoint.X *= scale;
                        startPoint.Y *= scale;
                        var startPointTruncated = new Point(
                            System.Math.Round(startPoint.X, MidpointRounding.AwayFromZero),
                            System.Math.Round(startPoint.Y, MidpointRounding.AwayFromZero));
                        // Figures start at the rounded start point. Rounding only decides
                        // duplicates; the points added keep their fractions.
                        ctx.BeginFigure(startPointTruncated, pathFigure.IsFilled, pathFigure.IsClosed);
                        foreach (var pathSegment in pathFigure.Segments)
                        {
                            // Most plot area's used in the application are PolyLineSegments
                            var pointCollection = (pathSegment as PolyLineSegment).Points;
                            var count = pointCollection.Count;
                            var list = new List<Point>(count);
                            for (var i = 0; i < count; i++)
                            {
                                var point = pointCollection[i];
                                point.X *= scale;
                                point.Y *= scale;
                                var pointTruncated = new Point(System.Math.Round(point.X, MidpointRounding.AwayFromZero),
                                    System.Math.Round(point.Y, MidpointRounding.AwayFromZero));
                                // Consecutive points that round to the same pixel collapse to one.
                                // At scale 2, (1.05, 3.1) and (1.2, 2.95) become (2.1, 6.2) and
                                // (2.4, 5.9); both round to (2, 6), so the second is dropped.
                                if (startPointTruncated != pointTruncated)
                                {
                                    list.Add(point);
                                    startPointTruncated = pointTruncated;
                                }
                            }
                            // A segment whose points all collapse onto the previous pixel adds
                            // nothing.
                            if (list.Count > 0)
                                ctx.PolyLineTo(list, pathSegment.IsStroked, pathSegment.IsSmoothJoin);
                        }
                    }
                }
                // Frozen before drawing, since it is not changed afterwards.
                streamGeometry.Freeze();
                context.DrawGeometry(brush, pen, streamGeometry);
            }
        }
    }
}
