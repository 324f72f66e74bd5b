/*
 * Draws a waypoint as an unfilled circle at its Mercator-projected position, multiplied by the
 * visual's _scale. The projected point is computed at construction and is recomputed, with a
 * redraw, whenever the waypoint raises a Position change; other property changes are ignored. The
 * outline switches to the bad-status pen when the shared LegsManager reports a turn validation
 * error for this waypoint.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Data;
using Chartplanner.Model;

namespace ChartplannerMapping.Visuals
{
    public class WaypointVisual : RouteVisual
    {
        /// <summary>
        /// Both pens are static, shared by every waypoint visual, and rebuilt together with their
        /// brushes in UpdateTheme.
        /// </summary>
        private static Pen _pen = GetPen(_brush);
        private static Pen _badStatusPen = GetPen(_badStatusBrush);
        private readonly LegsManager _legsManager;
        private Point _projectedPoint;

        public IWaypoint Waypoint { get; private set; }

        public Point ProjectedPoint => _projectedPoint;

        /// <summary>
        /// Bounds and coverage are zero-sized at the projected point, so the drawn radius is not
        /// included in them.
        /// </summary>
        public override Rect Bounds =>
            new Rect(_projectedPoint.X, _projectedPoint.Y, 0, 0);

        internal override Geometry[] ProjectedCoverage
        {
            get
            {
                var geometry =
                    new Geometry[1] { new EllipseGeometry(_projectedPoint, 0, 0) };
                return geometry;
            }
        }

        internal WaypointVisual(IWaypoint waypoint, LegsManager legsManager)
        {
            _legsManager = legsManager;
            Waypoint = waypoint;
            Waypoint.PropertyChanged += Waypoint_PropertyChanged;
            _projectedPoint = MercatorProjection.Project(waypoint.Position);
        }

        public override void UpdateTheme()
        {
            _brush = _appThemeResourceManager.GetThemeBrushResource(_brushKey);
            _badStatusBrush =
                _appThemeResourceManager.GetThemeBrushResource(_badStatusBrushKey);
            _pen = GetPen(_brush);
            _badStatusPen = GetPen(_badStatusBrush);
            Render();
        }

        protected override void Render() => RenderWaypoint();

        public void RenderWaypoint()
        {
            // Leg points are recalculated first so that TurnValidationErrors reflects the current
            // positions before the pen is chosen.
            _legsManager.RecalculateLegPointsList();

            // Example: a projected point of (100,50) at _scale 4 gives the center (400,200).
            // Highlighted waypoints draw with radius 16 and all others with 12.
            ScaledProjectedCenterX = _projectedPoint.X * _scale;
            var center = new Point(ScaledProjectedCenterX,
                                   _projectedPoint.Y * _scale
                                  );
            double radius = State.HasFlag(VisualState.Highlighted) ? 16 : 12;
            using (DrawingContext dc = RenderOpen())
            {
                Pen pen = _pen;
                // Set Pen for the waypoint in-case there is a bad validation
                if (_legsManager.TurnValidationErrors.Any(x => x.Waypoint == Waypoint))
                {
                    pen = _badStatusPen;
                }

                dc.DrawEllipse(Brushes.Transparent, pen, center, radius, radius);
            }
        }

        private void Waypoint_PropertyChanged(object sender,
                                              PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Waypoint.Position))
            {
                _projectedPoint = MercatorProjection.Project(Waypoint.Position);
                Render();
            }
        }

        private static Pen GetPen(Brush brush) => new Pen(brush, 3);
    }
}
