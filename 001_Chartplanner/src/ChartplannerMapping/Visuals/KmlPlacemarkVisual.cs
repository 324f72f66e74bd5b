/*
 * Draws a KML placemark by walking its geometry tree. Path geometries are drawn as scaled
 * polylines with the style's pen, brush and label; ellipse geometries are drawn as icons anchored
 * at their centre. The placemark geometry is projected into map space lazily on the first Bounds
 * read. Render reads Bounds first, which fills the cache before the recursive draw uses it. A
 * highlighted state swaps in the enlarged highlighted icon and also sets the Windows Forms cursor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Model;

namespace ChartplannerMapping.Visuals
{
    internal class KmlPlacemarkVisual : MappingVisual
    {
        private static readonly Typeface _typeFace = new Typeface("Tahoma");

        /// <summary>
        /// Projected copy of the placemark geometry in unscaled map units; null until Bounds is
        /// first read.
        /// </summary>
        private Geometry _projectedGeometry;
        /// <summary>
        /// One label shared by every path and icon child of this placemark; created once and
        /// reused.
        /// </summary>
        private FormattedText _formattedText;

        public Placemark Placemark { get; private set; }

        internal KmlPlacemarkVisual(Placemark placemark)
        {
            Placemark = placemark;
        }

        public override Rect Bounds
        {
            get
            {
                // Projection runs once; later Bounds reads return the cached geometry's bounds.
                if (_projectedGeometry == null)
                    _projectedGeometry = MercatorProjection.Project(Placemark.Geometry);
                return _projectedGeometry.Bounds;
            }
        }

        /// <summary>
        /// Reads the cache without projecting; Render fills it through Bounds.
        /// </summary>
        internal override Geometry[] ProjectedCoverage => new Geometry[] { _projectedGeometry };

        protected override void Render()
        {
            // Reading Bounds here also guarantees _projectedGeometry is set before the draw below.
            // Example: bounds X 0.30, width 0.02 at scale 2000 give X 600, width 40, centre X 620.
            Rect rect = Bounds;
            rect.Scale(_scale, _scale);

            ScaledProjectedCenterX = rect.X + 0.5 * rect.Width;

            using (DrawingContext context = RenderOpen())
                Render(context, _projectedGeometry);
        }

        private void Render(DrawingContext context, Geometry geometry)
        {
            // Groups are flattened by recursion, so nested groups draw each leaf in order.
            if (geometry is GeometryGroup)
            {
                foreach (Geometry childGeometry in ((GeometryGroup)geometry).Children)
                    Render(context, childGeometry);
            }
            else
            {
                Rect bounds = geometry.Bounds;
                bounds.Scale(_scale, _scale);

                if (geometry is PathGeometry)
                {
                    // Overwritten at each figure's start, so the label ends up at the start point
                    // of the last figure.
                    Point formattedTextOrigin = new Point();

                    StreamGeometry streamGeometry = new StreamGeometry();
                    using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
                    {
                        foreach (PathFigure pathFigure in ((PathGeometry)geometry).Figures)
                        {
                            Point startPoint = pathFigure.StartPoint;
                            startPoint.X *= _scale;
                            startPoint.Y *= _scale;

                            streamGeometryContext.BeginFigure(startPoint, pathFigure.IsFilled, pathFigure.IsClosed);

                            // Tracks the last kept vertex in whole pixels; it resets at each
                            // figure but carries across that figure's segments.
                            Point roundedVertex = new Point(
                                    System.Math.Round(startPoint.X, MidpointRounding.AwayFromZero),
                                    System.Math.Round(startPoint.Y, MidpointRounding.AwayFromZero));

                            formattedTextOrigin = startPoint;

                            // The loop variable type casts each segment, so every segment of a
                            // path figure must be a PolyLineSegment.
                            foreach (PolyLineSegment PolyLineSegment in pathFigure.Segments)
                            {
                                PointCollection points = PolyLineSegment.Points;
                                List<Point> newPoints = new List<Point>(points.Count);

                                for (int i = 0; i < points.Count; i++)
                                {
                                    Point point = points[i];
                                    point.X *= _scale;
                                    point.Y *= _scale;

                                    Point roundedNewVertex = new Point(
                                    System.Math.Round(point.X, MidpointRounding.AwayFromZero),
                                    System.Math.Round(point.Y, MidpointRounding.AwayFromZero));

                                    // Drops points that round to the same pixel as the last kept
                                    // one. From (100,50), a point at (100.4,50.2) rounds to
                                    // (100,50) and is skipped; (100.6,50) rounds to (101,50) and
                                    // is kept.
                                    if (roundedVertex != roundedNewVertex)
                                    {
                                        newPoints.Add(point);
                                        roundedVertex = roundedNewVertex;
                                    }
                                }

                                // If every point collapsed onto the previous pixel, no PolyLineTo
                                // is emitted for that segment.
                                if (newPoints.Count > 0)
                                    streamGeometryContext.PolyLineTo(newPoints, PolyLineSegment.IsStroked, PolyLineSegment.IsSmoothJoin);
                            }
                        }
                    }

                    // Freezing makes the built geometry immutable before it is handed to the
                    // drawing context.
                    streamGeometry.Freeze();

                    // A null pen or brush leaves the outline or fill undrawn, following the
                    // Outline and Fill flags.
                    Pen pen = Placemark.Style.PolyStyle.Outline ? Placemark.Style.LineStyle.Pen : null;
                    Brush brush = Placemark.Style.PolyStyle.Fill ? Placemark.Style.PolyStyle.Brush : null;

                    context.DrawGeometry(brush, pen, streamGeometry);

                    if (Placemark.Style.LabelStyle.Scale > 0)
                    {
                        if (_formattedText == null)
                            _formattedText = new FormattedText(Placemark.Name, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeFace, 10 * Placemark.Style.LabelStyle.Scale, Placemark.Style.LabelStyle.Brush);
                        context.DrawText(_formattedText, formattedTextOrigin);
                    }
                }
                else if (geometry is EllipseGeometry) // Icon
                {
                    // An ellipse geometry stands for an icon position; only its centre is used, in
                    // unscaled units until scaled below.
                    Point position = ((EllipseGeometry)geometry).Center;

                    position.X *= _scale;
                    position.Y *= _scale;

                    if (Placemark.Style.LabelStyle.Scale > 0)
                    {
                        if (_formattedText == null)
                            _formattedText = new FormattedText(Placemark.Name, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeFace, 10 * Placemark.Style.LabelStyle.Scale, Placemark.Style.LabelStyle.Brush);
                        context.DrawText(_formattedText, position);
                    }

                    // Offsets the icon's top-left by the anchor point. At position (500,300) with
                    // anchor (8,16) and size 16×16, the rect is (492,284,16,16).
                    Rect iconRect = new Rect(position.X - Placemark.Style.IconStyle.LowerLeftAnchorPoint.X, position.Y - Placemark.Style.IconStyle.LowerLeftAnchorPoint.Y, Placemark.Style.IconStyle.Size.Width, Placemark.Style.IconStyle.Size.Height);
                    
                    if (State.HasFlag(VisualState.Highlighted))
                    {
                        // Setting the cursor is a side effect of rendering, and each icon child
                        // sets it again.
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
                        // Grows the icon by 1.2 while keeping its bottom edge fixed. Height 16
                        // becomes 19.2 and Y moves up by 3.2; the width grows only to the right.
                        iconRect.Y = iconRect.Top - ((iconRect.Height * 1.2) - iconRect.Height);
                        iconRect.Height *= 1.2;
                        iconRect.Width *= 1.2;
                        context.DrawImage(Placemark.Style.IconStyle.HighlightedImage, iconRect);
                    }
                    else
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        context.DrawImage(Placemark.Style.IconStyle.Image, iconRect);
                    }
                }
            }



        }
    }
}
