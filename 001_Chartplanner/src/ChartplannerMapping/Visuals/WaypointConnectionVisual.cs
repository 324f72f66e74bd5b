/*
 * Draws the dotted guide lines for one route leg, from the leg's turn point to its waypoint and
 * from its end point to that waypoint, using positions computed by the shared LegsManager. Each
 * render recalculates the leg points and then looks up this leg's calculated result. Nothing is
 * drawn while either end waypoint has a turn validation error. Bounds are kept in projected
 * coordinates and are refreshed only when lines are actually drawn.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Mapping.Data;
using Chartplanner.Model;
using Chartplanner.Resources.Themes;

namespace ChartplannerMapping.Visuals
{
    public class WaypointConnectionVisual : RouteVisual, IThemeHandler
    {
        /// <summary>
        /// Shared by every connection visual and rebuilt from the current brush in UpdateTheme, so
        /// a theme change reaches all of them from their next render on.
        /// </summary>
        private static Pen _dashedPen = GetPen();
        private readonly ILeg _leg;
        private readonly LegsManager _legsManager;
        private Rect _bounds;

        public override Rect Bounds => _bounds;

        internal override Geometry[] ProjectedCoverage => new Geometry[0];

        public WaypointConnectionVisual(ILeg leg, LegsManager legsManager)
        {
            _leg = leg;
            _legsManager = legsManager;
        }

        public override void UpdateTheme()
        {
            // The new pen is used only once the visual renders again, because UpdateTheme itself
            // does not redraw.
            _brush = _appThemeResourceManager.GetThemeBrushResource(_brushKey);
            _dashedPen = GetPen();
        }

        protected override void Render() => RenderConnection();

        public void RenderConnection()
        {
            _legsManager.RecalculateLegPointsList();

            // SingleOrDefault throws if more than one calculated leg refers to this leg. With
            // none, the method returns before RenderOpen, so the previous drawing and bounds stay
            // as they were.
            var calculatedLeg =
                _legsManager.CalculatedLegs.SingleOrDefault(
                                                            x => x.Leg == _leg
                                                            );

            if (calculatedLeg == null)
            {
                return;
            }

            // When one of the waypoints of the connection has a turn validation error the connection is not drawn
            using (DrawingContext dc = RenderOpen())
            {
                // Opening the drawing context already discards the old content, so returning here,
                // or skipping the turn-point branch, leaves the visual empty rather than stale.
                if (_legsManager.TurnValidationErrors.Any(
                                                          x =>
                                                              x.Waypoint ==
                                                              _leg.To ||
                                                              x.Waypoint ==
                                                              _leg.From
                                                         ))
                {
                    return;
                }

                if (calculatedLeg.Route.TurnPoint.HasValue)
                {
                    dc.DrawLine(_dashedPen,
                                calculatedLeg.Route.TurnPoint.Value,
                                calculatedLeg.Route.Waypoint
                               );
                    dc.DrawLine(_dashedPen,
                                calculatedLeg.Route.EndPoint,
                                calculatedLeg.Route.Waypoint
                               );
                    SetBounds(calculatedLeg);
                }
            }
        }

        private void SetBounds(CalculatedLeg calculatedLeg)
        {
            Point turnPoint = calculatedLeg.Route.TurnPoint.Value;
            Point endPoint = calculatedLeg.Route.EndPoint;
            Point waypoint = calculatedLeg.Route.Waypoint;

            // Route points are in scaled projected space. Example with _scale 2 and points
            // (10,40), (30,20) and (20,50): the box is (10,20)-(30,50), _bounds becomes
            // (5,10)-(15,25) and ScaledProjectedCenterX becomes 20.
            double minX = Math.Min(Math.Min(turnPoint.X, endPoint.X),
                                   waypoint.X
                                  );
            double minY = Math.Min(Math.Min(turnPoint.Y, endPoint.Y),
                                   waypoint.Y
                                  );
            double maxX = Math.Max(Math.Max(turnPoint.X, endPoint.X),
                                   waypoint.X
                                  );
            double maxY = Math.Max(Math.Max(turnPoint.Y, endPoint.Y),
                                   waypoint.Y
                                  );

            var topLeftPoint = new Point(minX, minY);
            var bottomRightPoint = new Point(maxX, maxY);

            Point projectedTopLeftPoint = GetProjectedPoint(topLeftPoint);
            Point projectedBottomRightPoint =
                GetProjectedPoint(bottomRightPoint);

            _bounds = new Rect(projectedTopLeftPoint,
                               projectedBottomRightPoint
                              );

            ScaledProjectedCenterX = 0.5 * (topLeftPoint.X + bottomRightPoint.X);
        }

        private void OnWaypointPositionChanged(object sender, EventArgs e)
        {
            Render();
        }

        /// <summary>
        /// Dash and gap lengths are multiples of the 1.5 thickness, so each 0.375-long dash with
        /// round caps, followed by a 4.5 gap, draws as a row of dots.
        /// </summary>
        private static Pen GetPen() =>
            new Pen(_brush, 1.5)
            {
                EndLineCap = PenLineCap.Round,
                StartLineCap = PenLineCap.Round,
                DashStyle = new DashStyle(new[] { 0.25, 3 }, 0)
            };

        private Point GetProjectedPoint(Point scaledProjectedPoint) =>
            new Point(scaledProjectedPoint.X / _scale,
                      scaledProjectedPoint.Y / _scale
                     );
    }
}
