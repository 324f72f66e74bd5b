/*
 * Draws the dashed port and starboard XTD lines for one route leg from the CalculatedLegs held by
 * the shared LegsManager. RenderXtd first asks LegsManager to recalculate. It then draws only at
 * zoom level 10 or more, and only when neither this leg's turn nor the previous leg's turn failed
 * validation. Bounds and ProjectedPoints come from the leg's own points in Mercator projection and
 * are rebuilt when the leg reports a relevant property change.
 */
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Mapping.Data;
using Chartplanner.Model;
using Chartplanner.Resources.Themes;
using ChartplannerMapping;
using ChartplannerMapping.Visuals;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Mapping.Visuals
{
    public class XtdVisual : RouteVisual, IThemeHandler
    {
        /// <summary>
        /// Projections of _leg.Points in the same order; RenderXtd reads the first and last.
        /// </summary>
        public List<Point> ProjectedPoints { get; } = new List<Point>();

        private readonly Leg _leg;
        private readonly LegsManager _legsManager;
        private readonly MapView _mapView;

        /// <summary>
        /// Union of ProjectedPoints, or Rect.Empty for a leg with no points.
        /// </summary>
        private Rect _bounds;

        /// <summary>
        /// Static, so one pen serves every XtdVisual, and UpdateTheme on any instance changes it
        /// for all of them.
        /// </summary>
        private static Pen _pen = GetPen(_brush);

        public XtdVisual(Leg leg, LegsManager legsManager, MapView mapView)
        {
            _leg = leg;
            _legsManager = legsManager;
            _mapView = mapView;

            UpdateBounds();

            _leg.PropertyChanged += Leg_PropertyChanged;
        }

        public override Rect Bounds => _bounds;

        internal override Geometry[] ProjectedCoverage
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public override void UpdateTheme()
        {
            _brush = _appThemeResourceManager.GetThemeBrushResource(_brushKey);
            _pen = GetPen(_brush);
        }

        protected override void Render()
        {
            RenderXtd();
        }

        public void RenderXtd()
        {
            // Runs first because it may replace CalculatedLegs and the turn errors read below; it
            // does nothing unless the route changed or MapSize moved.
            _legsManager.RecalculateLegPointsList(); //Also calculates XTD.

            // E.g. first and last X values of 100 and 300 with _scale 2 give 0.5 * 400 * 2 = 400.
            // This needs at least one projected point, and it is set before the zoom check so it
            // stays current while nothing is drawn.
            ScaledProjectedCenterX = 0.5 * (ProjectedPoints[0].X + ProjectedPoints[ProjectedPoints.Count - 1].X) * _scale;

            if (_mapView.ZoomLevel.Value < 10)
            {
                return;
            }

            // After RenderOpen, closing the context replaces the visual's content, so each early
            // return below leaves it empty; that is how a leg is hidden.
            using (var drawingContext = RenderOpen())
            {
                var calculatedLegs = _legsManager.CalculatedLegs;
                CalculatedLeg previousCalculatedLeg = null;

                // SingleOrDefault throws if two calculated legs share this leg and gives null if
                // none does.
                var calculatedLeg = calculatedLegs.SingleOrDefault(x => x.Leg == _leg);
                if (calculatedLeg == null)
                {
                    return;
                }

                var calculatedLegPosition = calculatedLegs.IndexOf(calculatedLeg);

                if (calculatedLegPosition > 0)
                {
                    previousCalculatedLeg = calculatedLegs[calculatedLegPosition - 1];
                }

                var turnWithValidationError = _legsManager.TurnValidationErrors.Any(x => x.Waypoint == calculatedLeg.TurnWaypoint);
                // The previous leg's turn leads into this one. For the first leg the test is
                // against null, so it matches only an error whose Waypoint is null.
                var endTurnOfCalculatedLegHasValidationError = _legsManager.TurnValidationErrors.Any(x => x.Waypoint == previousCalculatedLeg?.TurnWaypoint);

                //If the route could not be calculated to a turn waypoint (which could mean the turn waypoint was too far off), we hide the route.
                if (!turnWithValidationError && !endTurnOfCalculatedLegHasValidationError)
                {
                    DrawLeg(calculatedLeg, calculatedLeg.PortsideXtd, drawingContext, _pen);
                    DrawLeg(calculatedLeg, calculatedLeg.StarboardXtd, drawingContext, _pen);
                }
            }
        }

        private static void DrawDebugPoints(DrawingContext drawingContext, CalculatedLeg calculatedLeg)
        {
            drawingContext.DrawEllipse(null, new Pen(Brushes.White, 2), calculatedLeg.Route.StartPoint, 8.5, 8.5);
            drawingContext.DrawEllipse(null, new Pen(Brushes.Pink, 2), calculatedLeg.PortsideXtd.StartPoint, 7.5, 7.5);
            drawingContext.DrawEllipse(null, new Pen(Brushes.Blue, 2), calculatedLeg.StarboardXtd.StartPoint, 20, 20);
            if (calculatedLeg.Route.TurnPoint != null)
            {
                drawingContext.DrawEllipse(null, new Pen(Brushes.Gray, 2), calculatedLeg.Route.TurnPoint.Value, 8.5, 8.5);
            }
            if (calculatedLeg.PortsideXtd.TurnPoint != null)
            {
                drawingContext.DrawEllipse(null, new Pen(Brushes.Purple, 2), calculatedLeg.PortsideXtd.TurnPoint.Value, 10, 10);
            }
            if (calculatedLeg.StarboardXtd.TurnPoint != null)
            {
                drawingContext.DrawEllipse(null, new Pen(Brushes.DarkBlue, 2), calculatedLeg.StarboardXtd.TurnPoint.Value, 20, 20);
            }
            if (calculatedLeg.Route.CalculatedTurnPoint != null)
            {
                drawingContext.DrawEllipse(null, new Pen(Brushes.Blue, 2), calculatedLeg.Route.CalculatedTurnPoint.Value, 8.5, 8.5);
            }
            if (calculatedLeg.PortsideXtd.CalculatedTurnPoint != null)
            {
                drawingContext.DrawEllipse(null, new Pen(Brushes.Blue, 2), calculatedLeg.PortsideXtd.CalculatedTurnPoint.Value, 10, 10);
            }
            if (calculatedLeg.StarboardXtd.CalculatedTurnPoint != null)
            {
                drawingContext.DrawEllipse(null, new Pen(Brushes.Blue, 2), calculatedLeg.StarboardXtd.CalculatedTurnPoint.Value, 20, 20);
            }
            drawingContext.DrawEllipse(null, new Pen(Brushes.Black, 2), calculatedLeg.Route.EndPoint, 8.5, 8.5);
            drawingContext.DrawEllipse(null, new Pen(Brushes.Magenta, 2), calculatedLeg.PortsideXtd.EndPoint, 15, 15);
            drawingContext.DrawEllipse(null, new Pen(Brushes.DarkSlateBlue, 2), calculatedLeg.StarboardXtd.EndPoint, 20, 20);
        }

        private void Leg_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these names rebuild the bounds; other leg changes leave them as they are.
            if (new[] { "Points", "PortsideXtd", "StarboardXtd" }.Contains(e.PropertyName))
            {
                UpdateBounds();
            }
        }

        private void UpdateBounds()
        {
            // The first Union with a point yields a zero-size rect at that point, and later unions
            // grow it.
            var bounds = Rect.Empty;

            ProjectedPoints.Clear();

            foreach (var point in _leg.Points)
            {
                var projectedPoint = MercatorProjection.Project(point);

                bounds.Union(projectedPoint);
                ProjectedPoints.Add(projectedPoint);
            }

            _bounds = bounds;
        }

        private static Pen GetPen(Brush brush)
        {
            var penTemp = new Pen(brush, 2);

            penTemp.EndLineCap = PenLineCap.Triangle;
            penTemp.StartLineCap = PenLineCap.Triangle;
            // WPF dash lengths are multiples of pen thickness, so {2, 4} at width 2 draws 4-unit
            // dashes with 8-unit gaps.
            penTemp.DashStyle = new DashStyle(new[] { 2D, 4D }, 0);

            return penTemp;
        }
    }
}
