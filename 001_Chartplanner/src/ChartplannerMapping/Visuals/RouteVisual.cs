/*
 * Base for route drawings, holding the theme resource manager and route brushes as statics shared
 * by all subclasses. Each instance registers for theme updates. DrawLeg builds one path per leg:
 * from the previous leg's end, through the start and intermediate points, then either to the turn
 * point followed by an arc to the end point, or straight to the end point.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Helper.Utils;
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Resources.Themes;

namespace ChartplannerMapping.Visuals
{
    public abstract class RouteVisual : MappingVisual, IThemeHandler
    {
        protected static IAppThemeResourceManager _appThemeResourceManager = BaseFactory.ServeInstance<IAppThemeResourceManager>(() => new AppThemeResourceManager());

        protected static string _brushKey = "ChartsTab.RouteLayer.Brush";
        protected static string _badStatusBrushKey = "ChartsTab.RouteError.Brush";

        /// <summary>
        /// Read once at type initialisation; subclasses overwrite these in UpdateTheme.
        /// </summary>
        protected static Brush _brush = _appThemeResourceManager.GetThemeBrushResource(_brushKey);
        protected static Brush _badStatusBrush = _appThemeResourceManager.GetThemeBrushResource(_badStatusBrushKey);

        public RouteVisual()
        {
            AppThemeControlManager.Register(this);
        }

        public abstract void UpdateTheme();

        protected void DrawLeg(CalculatedLeg calculatedLeg, LegPoints legPoints, DrawingContext drawingContext, Pen pen)
        {
            Point startPoint = legPoints.StartPoint;
            // Starting at the previous leg's end point joins consecutive legs without a gap.
            if (legPoints.PreviousEndPoint.HasValue)
                startPoint = legPoints.PreviousEndPoint.Value;

            PathFigure pathFigure = new PathFigure { StartPoint = startPoint };
            // The extra segment is added only when the two points differ, so no zero-length
            // segment is created.
            if (startPoint != legPoints.StartPoint)
                pathFigure.Segments.Add(new LineSegment(legPoints.StartPoint, true));

            foreach (var intermediatePoint in legPoints.IntermediatePoints)            
                pathFigure.Segments.Add(new LineSegment(intermediatePoint, true));            

            if (legPoints.TurnPoint.HasValue)
            {
                pathFigure.Segments.Add(new LineSegment(legPoints.TurnPoint.Value, true));

                // The arc bends from the turn point to EndPoint; the turn side comes from the
                // calculated leg.
                ArcSegment arcSegment = CreateArcSegment(calculatedLeg.IsLeftTurn, legPoints.EndPoint, legPoints.TurnRadius);
                pathFigure.Segments.Add(arcSegment);
            }
            else
            {
                pathFigure.Segments.Add(new LineSegment(legPoints.EndPoint, true));
            }

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);

            drawingContext.DrawGeometry(null, pen, pathGeometry);
        }

        private ArcSegment CreateArcSegment(bool isLeftTurn, Point turnEnd, double turnRadius)
        {
            SweepDirection sweepDirection = isLeftTurn ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

            // The sign of the radius is dropped; IsLeftTurn alone picks the sweep direction.
            turnRadius = Math.Abs(turnRadius);

            // A circular arc with no rotation, using the small-arc choice, and stroked.
            return new ArcSegment(turnEnd, new Size(turnRadius, turnRadius), 0, false, sweepDirection, true);            
        }
    }
}
