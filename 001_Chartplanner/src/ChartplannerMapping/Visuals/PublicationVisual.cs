/*
 * Renders a publication's coverage area as scaled map geometry whose fill and outline depend on
 * its layer and on its exclusion, selection, highlight and attention flags. The constructor
 * projects every coverage geometry with MercatorProjection and unions their bounds. It also fills
 * static per-layer brush and pen caches shared by all instances and registers for theme changes.
 * Render picks a brush and pen through GetBrushAndPen and draws each geometry at the current
 * scale, replacing tiny shapes with their bounding box and dropping path points that round to the
 * same pixel. UpdateTheme rebuilds the theme colours and re-renders.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.Mapping.Functions;
using Chartplanner.Model;
using Chartplanner.Resources.Themes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ChartplannerMapping.Visuals
{
    public class PublicationVisual : MappingVisual, IThemeHandler
    {
        /// <summary>
        /// Keyed by layer and shared by every instance, so visuals on the same layer reuse one
        /// brush set. Entries are added once per layer and replaced in UpdateTheme.
        /// </summary>
        private static readonly Dictionary<PublicationLayer, SolidColorBrushs> _brushes = new Dictionary<PublicationLayer, SolidColorBrushs>();
        private static readonly Dictionary<PublicationLayer, Pens> _pens = new Dictionary<PublicationLayer, Pens>();
        /// <summary>
        /// Thickness and opacity per visual state. The normal and selected values are equal, so
        /// selection shows through the selected colour family rather than a heavier line or fill.
        /// </summary>
        private const double _penThickness = 0.6;
        private const double _selectedPenThickness = 0.6;
        private const double _highlightedPenThickness = 1.6;
        private const double _attentionPenThickness = 2.4;
        private const double _opacity = 0.08;
        private const double _selectedOpacity = 0.08;
        private const double _highlightedOpacity = 0.16;
        private const double _attentionOpacity = 0.48;

        /// <summary>
        /// Theme-derived sets shared by all instances. Every constructor call and every UpdateTheme
        /// rebuilds them, so the latest theme colours win.
        /// </summary>
        private static SolidColorBrushs _excludedBrush;
        private static SolidColorBrushs _selectedBrush;
        private static Pens _excludedPens;
        private static Pens _selectedPens;

        /// <summary>
        /// Counts Render calls across all instances.
        /// </summary>
        public static int Counter = 0;

        private Rect _bounds;
        private IAppThemeResourceManager _appThemeResourceManager { get; }

        public Coverage Coverage { get; }

        public PublicationVisual(Coverage coverage)
        {
            Coverage = coverage;
            var layer = Coverage.Layer;
            // The theme resource manager must be set before
            // CreateSelectedAndExcludedBrushsAndPens, which reads its colours through it.
            _appThemeResourceManager = BaseFactory.ServeInstance<IAppThemeResourceManager>(() => new AppThemeResourceManager());
            CreateSelectedAndExcludedBrushsAndPens();
            // Only the first visual of a layer creates that layer's cache entry, from the layer's
            // own colour.
            if (!_brushes.ContainsKey(layer))
            {
                _brushes.Add(layer, CreateBrush.Create(layer.SolidColorBrush.Color, _opacity, _highlightedOpacity, _selectedOpacity, _attentionOpacity));
                _pens.Add(layer, CreatePens.Create(layer.SolidColorBrush.Color, _penThickness, _highlightedPenThickness, _selectedPenThickness, _attentionPenThickness));
            }
            // Starting from Rect.Empty lets Union take the first geometry's bounds unchanged; with
            // no geometries the bounds stay empty.
            _bounds = Rect.Empty;
            var geometries = Coverage.Geometries;
            var count = geometries.Count;
            ProjectedGeometries = new Geometry[count];
            for (var index = 0; index < count; index++)
            {
                // Geometries are projected once here; Render only scales the projected copies.
                ProjectedGeometries[index] = MercatorProjection.Project(geometries[index]);
                _bounds.Union(ProjectedGeometries[index].Bounds);
            }

            AppThemeControlManager.Register(this);
        }

        private void CreateSelectedAndExcludedBrushsAndPens()
        {
            // Colours come from named theme resources, so rerunning this after a theme switch
            // picks up the new values.
            var selectedColor = _appThemeResourceManager.GetThemeColorResource("CatalogPublicationSelectedColor");
            var excludedColor = _appThemeResourceManager.GetThemeColorResource("CatalogPublicationExcludedColor");
            _excludedBrush = CreateBrush.Create(excludedColor, _opacity, _highlightedOpacity, _selectedOpacity, _attentionOpacity);
            _selectedBrush = CreateBrush.Create(selectedColor, _opacity, _highlightedOpacity, _selectedOpacity, _attentionOpacity);
            _excludedPens = CreatePens.Create(excludedColor, _penThickness, _highlightedPenThickness, _selectedPenThickness, _attentionPenThickness);
            _selectedPens = CreatePens.Create(selectedColor, _penThickness, _highlightedPenThickness, _selectedPenThickness, _attentionPenThickness);
        }

        public void UpdateTheme()
        {
            CreateSelectedAndExcludedBrushsAndPens();

            var layer = Coverage.Layer;
            // The entry exists once any instance of the layer was constructed, and is swapped for
            // one built from the same layer colour. Passing _opacity and _penThickness in the
            // selected slots yields the same values as the constructor, since those constants are
            // equal.
            if (_brushes.ContainsKey(layer))
            {
                _brushes.Remove(layer);
                _pens.Remove(layer);
                _brushes.Add(layer, CreateBrush.Create(layer.SolidColorBrush.Color, _opacity, _highlightedOpacity, _opacity, _attentionOpacity));
                _pens.Add(layer, CreatePens.Create(layer.SolidColorBrush.Color, _penThickness, _highlightedPenThickness, _penThickness, _attentionPenThickness));
            }
            // Re-rendering applies the rebuilt brushes at once.
            Render();
        }

        private Geometry[] ProjectedGeometries { get; }

        internal override Geometry[] ProjectedCoverage => ProjectedGeometries;

        public override Rect Bounds => _bounds;

        protected override void Render()
        {
            ++Counter;
            // Bounds are in projected units; scaling them gives the horizontal centre in current
            // pixel space, stored in ScaledProjectedCenterX.
            var scaled = Bounds;
            scaled.Scale(_scale, _scale);
            ScaledProjectedCenterX = scaled.X + 0.5 * scaled.Width;
            // One brush and pen pair is chosen before the context opens and is used for all
            // geometries.
            GetBrushAndPen(out SolidColorBrush brush, out Pen pen);
            using (var context = RenderOpen())
                Render(context, brush, pen, ProjectedGeometries);
        }

        private void GetBrushAndPen(out SolidColorBrush brush, out Pen pen)
        {
            Pens pens;
            SolidColorBrushs brushes;
            // Exclusion takes priority over selection when choosing the colour family; a visual
            // that is neither uses its layer's colours.
            if (State.HasFlag(VisualState.Excluded))
            {
                pens = _excludedPens;
                brushes = _excludedBrush;
            }
            else if (State.HasFlag(VisualState.Selected))
            {
                brushes = _selectedBrush;
                pens = _selectedPens;
            }
            else
            {
                brushes = _brushes[Coverage.Layer];
                pens = _pens[Coverage.Layer];
            }
            // The state within the chosen family follows precedence by overwrite: Attention beats
            // Highlighted, which beats Selected, which beats Normal. For example, Selected plus
            // Highlighted gives the highlighted brush and pen of the selected family.
            var penState = Chartplanner.Mapping.Functions.VisualState.Normal;
            var brushState = Chartplanner.Mapping.Functions.VisualState.Normal;
            if (State.HasFlag(VisualState.Selected))
            {
                penState = Chartplanner.Mapping.Functions.VisualState.Selected;
                brushState = Chartplanner.Mapping.Functions.VisualState.Selected;
            }
            if (State.HasFlag(VisualState.Highlighted))
            {
                penState = Chartplanner.Mapping.Functions.VisualState.Highlighted;
                brushState = Chartplanner.Mapping.Functions.VisualState.Highlighted;
            }
            if (State.HasFlag(VisualState.Attention))
            {
                penState = Chartplanner.Mapping.Functions.VisualState.Attention;
                brushState = Chartplanner.Mapping.Functions.VisualState.Attention;
            }
            brush = brushes.Get(brushState);
            pen = pens.Get(penState);
        }

        private void Render(DrawingContext context, Brush brush, Pen pen, IList<Geometry> geometries)
        {
            foreach (var geometry in geometries)
            {
                var scaled = geometry.Bounds;
                scaled.Scale(_scale, _scale);
                // Shapes under 5 pixels in either dimension at the current scale, and every
                // rectangle, are drawn as their scaled bounding box. A 3 by 40 pixel sliver, for
                // instance, becomes a filled 3 by 40 box. Groups recurse, so each child gets the
                // same test.
                if (scaled.Height < 5 || scaled.Width < 5 || geometry is RectangleGeometry)
                    context.DrawRectangle(brush, pen, scaled);
                else if (geometry is GeometryGroup geometryGroup)
                    Render(context, brush, pen, geometryGroup.Children);
                else if (geometry is PathGeometry pathGeometry)
                {
                    // Paths are rebuilt at pixel scale into a StreamGeometry; geometry kinds other
                    // than rectangles, groups and paths fall through and draw nothing.
                    var streamGeometry = new StreamGeometry();
                    using (var ctx = streamGeometry.Open())
                    {
                        foreach (var pathFigure in pathGeometry.Figures)
                        {
                            var startPoint = pathFigure.StartPoint;
                            startPoint.X *= _scale;
                            startPoint.Y *= _scale;
                            // The figure begins at the rounded start point, which also seeds the
                            // duplicate check for the first segment point.
                            var startPointTruncated = new Point(
                                System.Math.Round(startPoint.X, MidpointRounding.AwayFromZero),
                                System.Math.Round(startPoint.Y, MidpointRounding.AwayFromZero));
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
                                    point.X *= _scale;
                                    point.Y *= _scale;
                                    var pointTruncated = new Point(System.Math.Round(point.X, MidpointRounding.AwayFromZero),
                                        System.Math.Round(point.Y, MidpointRounding.AwayFromZero));
                                    // A point is kept only when it rounds to a different pixel
                                    // than the last kept point, but the unrounded point is what
                                    // gets added. At scale 1, points (2.1, 6.2) and then (2.4,
                                    // 5.9) both round to (2, 6), so the second is dropped.
                                    if (startPointTruncated != pointTruncated)
                                    {
                                        list.Add(point);
                                        startPointTruncated = pointTruncated;
                                    }
                                }
                                // A segment whose points all collapse onto the previous pixel adds
                                // nothing to the figure.
                                if (list.Count > 0)
                                    ctx.PolyLineTo(list, pathSegment.IsStroked, pathSegment.IsSmoothJoin);
                            }
                        }
                    }
                    // Freezing makes the geometry read-only before it is handed to the drawing.
                    streamGeometry.Freeze();
                    context.DrawGeometry(brush, pen, streamGeometry);
                }
            }
        }
    }
}
