/*
 * Draws one route leg from the calculated legs held by a shared LegsManager. The constructor
 * projects the leg's points into ProjectedPoints and the bounds, then subscribes to the leg, so
 * changes to points or cross-track distances reproject and redraw. RenderLeg asks the manager to
 * recalculate, finds this leg's calculated entry and its predecessor, and picks a pen from
 * highlight state and turn-validation errors. It then draws either a truncated error path, or the
 * normal path plus a transparent hit-test path and a direction arrow. Theme updates rebuild the
 * static pens shared by every leg.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Mapping.Data;
using Chartplanner.Model;


namespace ChartplannerMapping.Visuals
{
    public class LegVisual : RouteVisual, Chartplanner.Resources.Themes.IThemeHandler 
    {
        private Rect _bounds;

        /// <summary>
        /// Wider than every visible pen, so the invisible stroke gives the leg a larger hover area.
        /// </summary>
        private static readonly Pen _transparentPen = GetPen(Brushes.Transparent, 8);

        /// <summary>
        /// Static pens are shared by all LegVisual instances; UpdateTheme replaces them for every
        /// instance at once.
        /// </summary>
        private static Pen _pen = GetPen(_brush, 4, true);
        private static Pen _arrowPen = GetPen(_brush, 4);
        private static Pen _highLightedPen = GetPen(_brush, 6, true);

        private static Pen _badStatusPen = GetPen(_badStatusBrush, 2.5, true);
        private static Pen _badStatusHighlightedPen = GetPen(_badStatusBrush, 4d, true);

        private readonly LegsManager _legsManager;
        public Leg Leg { get; private set; }

        public override Rect Bounds => _bounds;
        internal override Geometry[] ProjectedCoverage => new Geometry[0];
        /// <summary>
        /// Unscaled projections of Leg.Points; GetScaledPoint multiplies them by the current scale
        /// when drawing.
        /// </summary>
        public List<Point> ProjectedPoints { get; } = new List<Point>();

        public LegVisual(Leg leg, LegsManager legsManager)
        {
            Leg = leg;
            _legsManager = legsManager;

            // Must run before any render, since RenderLeg reads ProjectedPoints.First(), which
            // throws on a leg with no points.
            UpdateBounds();

            leg.PropertyChanged += Leg_PropertyChanged;
        }

        public override void UpdateTheme()
        {
            // Writes the base class's static brushes, so every RouteVisual subclass sees the new
            // theme colours.
            _brush = _appThemeResourceManager.GetThemeBrushResource(_brushKey);
            _badStatusBrush = _appThemeResourceManager.GetThemeBrushResource(_badStatusBrushKey);

            _pen = GetPen(_brush, 4, true);
            _arrowPen = GetPen(_brush, 4);
            _highLightedPen = GetPen(_brush, 6, true);

            _badStatusPen = GetPen(_badStatusBrush, 2.5, true);
            _badStatusHighlightedPen = GetPen(_badStatusBrush, 4d, true);

            // Only this instance redraws now; other legs pick up the new pens on their next
            // render.
            Render();
        }
        
        protected override void Render()
        {
            RenderLeg();
        }           
        
        public void RenderLeg()  
        {
            // The manager is asked to recalculate before its CalculatedLegs and
            // TurnValidationErrors are read below.
            _legsManager.RecalculateLegPointsList();

            // Midpoint of the first and last projected points, scaled: X values 0.40 and 0.44 at
            // scale 1000 give 420.
            ScaledProjectedCenterX = 0.5 * (ProjectedPoints.First().X + ProjectedPoints.Last().X) * _scale;

            Pen pen;
            // An error on either end waypoint switches to the bad-status pens; highlight only
            // picks the thicker variant.
            if (_legsManager.TurnValidationErrors.Any(x => x.Waypoint == Leg.To || x.Waypoint == Leg.From))
                pen = State.HasFlag(VisualState.Highlighted) ? _badStatusHighlightedPen : _badStatusPen;
            else
                pen = State.HasFlag(VisualState.Highlighted) ? _highLightedPen : _pen;

            using (DrawingContext context = RenderOpen())
            {                              
                // SingleOrDefault throws if this leg appears twice. Returning on null still closes
                // the opened context, which leaves the visual empty.
                var calculatedLeg = _legsManager.CalculatedLegs.SingleOrDefault(x => x.Leg == Leg);
                if (calculatedLeg == null)
                    return;

                CalculatedLeg previousCalculatedLeg = null;
                // Index 0 means this is the first leg, so there is no predecessor and
                // previousCalculatedLeg stays null.
                var currentCalculatedLegIndex = _legsManager.CalculatedLegs.IndexOf(calculatedLeg);
                if (currentCalculatedLegIndex > 0)
                    previousCalculatedLeg = _legsManager.CalculatedLegs[currentCalculatedLegIndex - 1];

                var isCurrentLegError = _legsManager.TurnValidationErrors.Any(x => x.Waypoint == calculatedLeg.TurnWaypoint);
                // With no predecessor the comparison is against null, which matches only an error
                // entry whose Waypoint is null.
                var isPreviousLegError = _legsManager.TurnValidationErrors.Any(x => x.Waypoint == previousCalculatedLeg?.TurnWaypoint);

                // A current-turn error stops the path at this leg's waypoint; a previous-turn
                // error starts at the previous waypoint and runs on to EndPoint.
                if (isCurrentLegError) // turn incomplete
                    DrawErrorLeg(pen, context, previousCalculatedLeg, calculatedLeg, isCurrentTurnError: true);
                else if (isPreviousLegError) // turnradius exceeds leg
                    DrawErrorLeg(pen, context, previousCalculatedLeg, calculatedLeg, isCurrentTurnError: false);
                else // normal
                {
                    DrawLeg(calculatedLeg, calculatedLeg.Route, context, pen);

                    // The transparcy pen is used to enable mouse over functionality         
                    DrawLeg(calculatedLeg, calculatedLeg.Route, context, _transparentPen);

                    DrawLegArrow(calculatedLeg, _arrowPen, context);
                }                   
            }
        }

        /// <summary>
        /// Error paths use straight segments only, with no turn arc, and are stroked without a
        /// fill.
        /// </summary>
        private static void DrawErrorLeg(Pen pen, DrawingContext drawingContext, CalculatedLeg previousCalculatedLeg, CalculatedLeg calculatedLeg, bool isCurrentTurnError)
        {
            var pathFigure = new PathFigure();

            if (isCurrentTurnError)
            {
                // If at the starting waypoint(= no previous calc leg), the start point should be the start point of the current leg.
                var startPoint = previousCalculatedLeg != null ? previousCalculatedLeg.Route.Waypoint : calculatedLeg.Route.StartPoint;
                pathFigure.StartPoint = startPoint;
            }
            else
            {
                pathFigure.StartPoint = previousCalculatedLeg.Route.Waypoint;
            }

            foreach (var intermediatePoint in calculatedLeg.Route.IntermediatePoints)
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(intermediatePoint, true));

            pathFigure.Segments.Add(new System.Windows.Media.LineSegment(calculatedLeg.Route.Waypoint, true));

            if (!isCurrentTurnError)
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(calculatedLeg.Route.EndPoint, true));


            var pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            drawingContext.DrawGeometry(null, pen, pathGeometry);
        }

        private void DrawLegArrow(CalculatedLeg calculatedLeg, Pen pen, DrawingContext drawingContext)
        {
            Point end = calculatedLeg.Route.TurnPoint ?? calculatedLeg.Route.EndPoint;
            Vector length = end - calculatedLeg.Route.StartPoint;
            // The arrow appears only when the route from start to turn or end is longer than 100
            // in the route's coordinate units.
            if (length.LengthSquared > 100 * 100)
            {
                // Picks the middle segment of the projected points. For 5 points, index 2 is used
                // and the centre is point 2; for 4 points, index 1 is used and the centre lies
                // midway between points 1 and 2. At least two points are needed.
                int point1Index = (ProjectedPoints.Count - 1) / 2;
                Point point1 = GetScaledPoint(ProjectedPoints[point1Index]);
                Point point2 = GetScaledPoint(ProjectedPoints[point1Index + 1]);

                if (ProjectedPoints.Count == 2)
                {
                    point1 = calculatedLeg.Route.StartPoint;
                    point2 = end;
                }

                Point center = ProjectedPoints.Count % 2 == 0 ? point1 + 0.5 * (point2 - point1) : point1;

                Vector direction = point2 - point1;
                // Normalises the direction to a length of twice the pen thickness, which is 8 for
                // the 4-wide arrow pen.
                direction = 2 * pen.Thickness * (direction) / direction.Length;

                // Two strokes from the tip form a chevron. For direction (8,0), the tip is at
                // centre+(8,0) and the tails are at centre-(8,0) offset by ±(0,12).
                drawingContext.DrawLine(pen, center + direction, center - direction + 1.5 * new Vector(direction.Y, -direction.X));
                drawingContext.DrawLine(pen, center + direction, center - direction + 1.5 * new Vector(-direction.Y, direction.X));
            }
        }

        private Point GetScaledPoint(Point point)
        {
            return new Point(point.X * _scale, point.Y * _scale);
        }

        private void Leg_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only geometry-affecting properties reproject and redraw; other changes are ignored.
            if (new[] { nameof(Leg.Points), nameof(Leg.PortsideXtd), nameof(Leg.StarboardXtd) }.Contains(e.PropertyName))
            {
                UpdateBounds();

                Render();
            }
        }

        private void UpdateBounds()
        {
            // Starts empty and grows by union with each projected point; a leg with no points
            // keeps Rect.Empty.
            Rect bounds = Rect.Empty;

            ProjectedPoints.Clear();
            foreach (Point trackpoint in Leg.Points)
            {
                Point projectedPoint = MercatorProjection.Project(trackpoint);
                bounds.Union(projectedPoint);
                ProjectedPoints.Add(projectedPoint);
            }
            _bounds = bounds;
        }

        private static Pen GetPen(Brush brush, double thickness, bool isDashed = false, DashStyle dashStyle = null)
        {
            var pen = new Pen(brush, thickness)
            {
                EndLineCap = PenLineCap.Triangle,
                StartLineCap = PenLineCap.Triangle
            };

            // WPF dash lengths are multiples of the pen thickness, so {2,4} on a 4-wide pen gives
            // 8-unit dashes with 16-unit gaps.
            if (isDashed)
                pen.DashStyle = dashStyle ?? new DashStyle(new[] { 2d, 4d }, 0);

            return pen;
        }
    }
}
