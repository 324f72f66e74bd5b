/*
 * Draws a port as a small dot with its name at its projected location. The location is projected
 * once at construction, and Render scales it. The label is cached; UpdateTheme rebuilds it with
 * the current resource brush and redraws.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Model;
using Chartplanner.Resources.Themes;

namespace ChartplannerMapping.Visuals
{
    public class PortVisual : MappingVisual, IThemeHandler
    {
        private static readonly Typeface _typeFace = new Typeface("Tahoma");
        private readonly Point _projectedPoint;
        /// <summary>
        /// Looked up in application resources on every read, so the dot always uses the current
        /// theme brush.
        /// </summary>
        private static Brush _brush => (Brush)Application.Current.Resources["ChartsTab.PortLayer.Brush"];
        private FormattedText _formattedText;

        public Port Port { get; private set; }

        public PortVisual(Port port)
        {
            Port = port;
            _projectedPoint = MercatorProjection.Project(port.Location);
            AppThemeControlManager.Register(this);
        }

        public void UpdateTheme()
        {
            _formattedText = new FormattedText(Port.Name, CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, _typeFace, 8, _brush);

            Render();
        }
        /// <summary>
        /// A zero-size rect at the unscaled projected point.
        /// </summary>
        public override Rect Bounds => new Rect(_projectedPoint.X, _projectedPoint.Y, 0, 0);
        internal override Geometry[] ProjectedCoverage => new Geometry[] { new EllipseGeometry(_projectedPoint, 0, 0) };
        protected override void Render()
        {
            ScaledProjectedCenterX = _projectedPoint.X * _scale;
            Point projectedPoint = new Point(ScaledProjectedCenterX, _projectedPoint.Y * _scale);
            // Created on the first render when UpdateTheme has not yet built it.
            if (_formattedText == null)
                _formattedText = new FormattedText(Port.Name, CultureInfo.CurrentCulture, 
                    FlowDirection.LeftToRight, _typeFace, 8, _brush);

            using (DrawingContext context = RenderOpen())
            {
                // The dot's radius of 2 is fixed and does not grow with the map scale; only its
                // position is scaled.
                context.DrawEllipse(_brush, null, projectedPoint, 2, 2);
                context.DrawText(_formattedText, projectedPoint);
            }
        }
    }
}
