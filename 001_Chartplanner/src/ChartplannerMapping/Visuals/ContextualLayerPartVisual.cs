/*
 * Draws one part of a contextual layer as a filled, outlined shape. The constructor projects the
 * part's geometry into Mercator map coordinates, from 0 to 1 on each axis, and records its bounds;
 * Render scales these by the inherited _scale and draws with a brush and pen chosen by the
 * visual's state. Brushes and pens are built once per colour string and shared by all instances.
 * Path geometries are redrawn through a StreamGeometry that drops points rounding onto the same
 * scaled position as the last kept point, and shapes under 5 units on a side are drawn as plain
 * rectangles.
 */
using Chartplanner.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChartplannerMapping.Visuals
{
    internal class ContextualLayerPartVisual : MappingVisual
    {
        private static readonly Typeface _typeFace = new Typeface("Tahoma");
        /// <summary>
        /// Keyed by the MapColor string; an entry is added here and in _pens together, so
        /// GetBrushAndPen finds both for any part that was constructed.
        /// </summary>
        private static readonly Dictionary<string, Chartplanner.Mapping.Functions.SolidColorBrushs> _brushes = new Dictionary<string, Chartplanner.Mapping.Functions.SolidColorBrushs>();
        private static readonly Dictionary<string, Chartplanner.Mapping.Functions.Pens> _pens = new Dictionary<string, Chartplanner.Mapping.Functions.Pens>();
        /// <summary>
        /// Fill opacity for the normal state; the constants below give the opacities and pen
        /// thicknesses of the other states.
        /// </summary>
        private const double opacity = 0.12;
        private const double HighlightedOpacity = 0.6;
        private const double SelectedOpacity = 0.6;
        private const double AttentionOpacity = 0.5;
        private const double PenThickness = 0.4;
        private const double SelectedPenThickness = 1.2;
        private const double HighlightedPenThickness = 3.0;
        private const double AtentionPenThickness = 3.0;
        /// <summary>
        /// Bounds in unscaled projected coordinates, fixed after construction.
        /// </summary>
        private Rect _bounds;
        public ContextualLayerPartMappingModel ContextualLayerPart { get; private set; }
        internal Geometry ProjectedGeometry { get; }
        
        internal ContextualLayerPartVisual(ContextualLayerPartMappingModel contextualLayerPart)
        {
            ContextualLayerPart = contextualLayerPart;
            CacheBrushAndPens(contextualLayerPart.ContextualLayerPart.MapColor);
            _bounds = Rect.Empty;
            // Project rewrites the model's geometry in place and freezes it, so ProjectedGeometry
            // is the same object as ContextualLayerPart.Geometry, now in map coordinates.
            ProjectedGeometry = MercatorProjection.Project(ContextualLayerPart.Geometry);
            // Union with Rect.Empty yields exactly the projected bounds.
            _bounds.Union(ProjectedGeometry.Bounds);
        }
        private void CacheBrushAndPens(string colorString)
        {
            // Only the first part with a given colour string parses it and builds the brush and
            // pen set.
            if (!_brushes.ContainsKey(colorString))
            {
                var color = (Color)ColorConverter.ConvertFromString(colorString);
                _brushes.Add(colorString, Chartplanner.Mapping.Functions.CreateBrush.Create(color, opacity, HighlightedOpacity, SelectedOpacity, AttentionOpacity));
                _pens.Add(colorString, Chartplanner.Mapping.Functions.CreatePens.Create(color, PenThickness, HighlightedPenThickness, SelectedPenThickness, AtentionPenThickness));
            }
        }

        public override Rect Bounds
        {
            get { return _bounds; }
        }

        internal override Geometry[] ProjectedCoverage
        {
            get { return new[] { ProjectedGeometry }; }
        }

        protected override void Render()
        {
            var bounds = this.Bounds;
            // The bounds copy is scaled, leaving _bounds in map coordinates; with scale 1000 and
            // bounds X 0.2, width 0.1, the centre X is 250.
            bounds.Scale(_scale, _scale);
            this.ScaledProjectedCenterX = bounds.X + 0.5 * bounds.Width;

            GetBrushAndPen(out SolidColorBrush brush, out Pen pen);
            using (DrawingContext context = this.RenderOpen())
            {
                Render(context, brush, pen, this.ProjectedGeometry);
            }
        }

        /// <summary>
        /// Attention wins over Highlighted; every other state uses the Normal brush and pen.
        /// </summary>
        private void GetBrushAndPen(out SolidColorBrush brush, out Pen pen)
        {
            if (State.HasFlag(VisualState.Attention))
            {
                brush = _brushes[this.ContextualLayerPart.ContextualLayerPart.MapColor].Get(Chartplanner.Mapping.Functions.VisualState.Attention);
                pen = _pens[this.ContextualLayerPart.ContextualLayerPart.MapColor].Get(Chartplanner.Mapping.Functions.VisualState.Attention);
                return;
            }
            if (State.HasFlag(VisualState.Highlighted))
            {
                brush = _brushes[this.ContextualLayerPart.ContextualLayerPart.MapColor].Get(Chartplanner.Mapping.Functions.VisualState.Highlighted);
                pen = _pens[this.ContextualLayerPart.ContextualLayerPart.MapColor].Get(Chartplanner.Mapping.Functions.VisualState.Highlighted);
                return;
            }
            brush = _brushes[this.ContextualLayerPart.ContextualLayerPart.MapColor].Get(Chartplanner.Mapping.Functions.VisualState.Normal);
            pen = _pens[this.ContextualLayerPart.ContextualLayerPart.MapColor].Get(Chartplanner.Mapping.Functions.VisualState.Normal);
        }

        /// <summary>
        /// Draws each child of a group with the same brush and pen.
        /// </summary>
        private void Render(DrawingContext context, Brush brush, Pen pen, GeometryCollection geometries)
        {
            for (var index = 0; index < geometries.Count; index++)
            {
                Render(context, brush, pen, geometries[index]);
            }
        }

        private void Render(DrawingContext context, Brush brush, Pen pen, Geometry geometry)
        {
            var bounds = geometry.Bounds;
            bounds.Scale(_scale, _scale);

            // This test runs before the group check, so a small group is drawn as one rectangle
            // over its scaled bounds rather than child by child.
            if (bounds.Height < 5.0 || bounds.Width < 5.0 || (geometry is RectangleGeometry))
            {
                context.DrawRectangle(brush, pen, bounds);
                return;
            }
            if (geometry is GeometryGroup geometryGroup)
            {
                Render(context, brush, pen, geometryGroup.Children);
                return;
            }
            if (geometry is PathGeometry pathGeometry)
            {
                // Use a StreamGeometry instead of the original geometry to remove excess line segments.
                // This is done by skipping points that, when rounded, fall on the same
                // position as the previously kept point.
                var simplifiedGeometry = new StreamGeometry();
                using (var ctx = simplifiedGeometry.Open())
                {
                    foreach (PathFigure figure in pathGeometry.Figures)
                    {
                        // The start point is scaled and rounded and the rounded point begins the
                        // figure; later points are kept unrounded and use rounding only for
                        // comparison.
                        var p1 = figure.StartPoint;
                        p1.X *= this._scale;
                        p1.Y *= this._scale;
                        var lastPoint = new Point(Math.Round(p1.X, MidpointRounding.AwayFromZero), Math.Round(p1.Y, MidpointRounding.AwayFromZero));
                        ctx.BeginFigure(lastPoint, figure.IsFilled, figure.IsClosed);
                        // Every segment must be a PolyLineSegment, since the foreach cast throws
                        // for any other segment type.
                        foreach (PolyLineSegment segment in figure.Segments)
                        {
                            PointCollection points = segment.Points;
                            var count = points.Count;
                            var realPoints = new List<Point>(count);
                            for (var i = 0; i < count; i++)
                            {
                                var p = points[i];
                                p.X *= this._scale;
                                p.Y *= this._scale;
                                var pr = new Point(Math.Round(p.X, MidpointRounding.AwayFromZero), Math.Round(p.Y, MidpointRounding.AwayFromZero));
                                // With scale 1000, a point at (0.1231, 0.4562) rounds to (123,
                                // 456); a following point at (0.12312, 0.45623) rounds to the same
                                // position and is skipped.
                                if (lastPoint != pr)
                                {
                                    realPoints.Add(p);
                                    lastPoint = pr;
                                }
                            }
                            // A segment whose points all fall on the last kept position adds
                            // nothing to the figure.
                            if (realPoints.Count > 0)
                            {
                                ctx.PolyLineTo(realPoints, segment.IsStroked, segment.IsSmoothJoin);
                            }
                        }
                    }
                }
                // Freezing lets the drawing reference the finished geometry without further
                // change.
                simplifiedGeometry.Freeze();
                context.DrawGeometry(brush, pen, simplifiedGeometry);
                return;
            }
        }
    }
}
