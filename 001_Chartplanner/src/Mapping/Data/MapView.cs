/*
 * Keeps the map's viewport state: the centre position, the zoom level and the pixel size of the
 * whole map, which is 256 times two to the zoom level. SetPosition and SetZoomLevel raise their
 * events only when the value actually differs. The derived values depend on call order:
 * ZoomLevelChanged must run before SetScaledProjectedPosition, ChangeSize and SetViewBounds, since
 * they read MapSize and _mapReciprocal, and SetViewBounds also needs the projected position.
 * Screen points convert to projected pixels relative to the view centre and wrap horizontally at
 * the map width.
 */
using System;
using System.Windows;
using Chartplanner.Mapping.Functions;
using ChartplannerMapping;
using static Chartplanner.Mapping.Debugging.PerformanceDebugging;

namespace Chartplanner.Mapping.Data
{
    public class MapView
    {
        // Constant
        private const double BASE_SIZE = 256;

        // Fields
        private readonly bool _isInDesignMode;
        private Point _center;
        /// <summary>
        /// The starting centre before any SetPosition call. Its X is wrapped to the -180 to 180
        /// range when zooming.
        /// </summary>
        private Point _position = new Point(10, 50);
        private Size _viewSize;
        private double _zoomFactor;
        private double _mapReciprocal;
        private Point _scaledProjectedPosition;
        private Rect _viewBounds;
        /// <summary>
        /// Cached result of WrapBounds.Wrap. SetViewBounds does not clear it, so
        /// ResetWrappedViewBounds must be called after the bounds change or stale rectangles are
        /// returned.
        /// </summary>
        private Rect[] _wrappedViewBounds;
        private Size _renderSize;

        // Constructor
        public MapView(bool isInDesignMode)
        {
            _isInDesignMode = isInDesignMode;
        }

        // Properties
        public double MapSize { get; private set; }

        public Point Center => _center;

        public Point ScaledProjectedPosition => _scaledProjectedPosition;

        public Rect ViewBounds => _viewBounds;
        
        public double MapCenter { get; private set; }

        public ZoomLevel ZoomLevel { get; private set; }
        
        public bool IsVisible => !_isInDesignMode && ActualWidth > 0 && ActualHeight > 0;

        public Size RenderSize => _renderSize;

        public double ActualWidth { get; private set; }

        public double ActualHeight { get; private set; }

        // Events
        public event EventHandler<Point> OnPositionChanged;
        public event EventHandler<double> OnZoomLevelChanged;

        public void SetPosition(Point value)
        {
            if (_position != value)
            {
                _position = value;
                OnPositionChanged?.Invoke(this, _position);
            }
        }

        public void SetZoomLevel(ZoomLevel value)
        {
            if (!ZoomLevel.Equals(value))
            {
                ZoomLevel = value;
                OnZoomLevelChanged?.Invoke(this, ZoomLevel.Value);
            }
        }

        /// <summary>
        /// Converts a screen point to projected pixels and wraps only X into 0 to MapSize; with
        /// MapSize 1024, an X of -100 becomes 924.
        /// </summary>
        public Point CalculateProjectedPosition(Point position)
        {
            Point basePosition = GetBaseProjectedPosition(position);

            #region Wrap pointPosition

            while (basePosition.X > MapSize)
            {
                basePosition.X -= MapSize;
            }
            while (basePosition.X < 0)
            {
                basePosition.X += MapSize;
            }

            #endregion

            return basePosition;
        }

        /// <summary>
        /// Does not wrap point position
        /// </summary>
        public Point GetBaseProjectedPosition(Point position)
        {
            // Adds the point's offset from the view centre to the projected pixel of that centre.
            // With centre (400, 300) and projected position (1000, 500), screen point (450, 300)
            // maps to (1050, 500).
            return _scaledProjectedPosition + (position - _center);
        }

        public void SetScaledProjectedPosition()
        {
            var tempPosition = _position;
            if (tempPosition.X == 180)
            {
                tempPosition.X = -180;
                // With XMax = 180 the map will go blank.
            }
            SetScaledProjectedPosition(tempPosition);
        }

        public void SetScaledProjectedPosition(Point position)
        {
            _scaledProjectedPosition = MercatorProjection.Project(position, MapSize);
        }

        public void ZoomLevelChanged(double newZoomLevel, double actualWidth, double actualHeight)
        {
            // Zoom 2 gives factor 4, MapSize 1024, MapCenter 512 and a reciprocal of 1/1024, so an
            // 800-pixel-wide view spans 0.78125 of the map width.
            _zoomFactor = Math.Pow(2.0, newZoomLevel);
            MapSize = _zoomFactor * BASE_SIZE;
            MapCenter = 0.5 * MapSize;
            _mapReciprocal = 1.0 / MapSize;
            _viewSize = new Size(actualWidth * _mapReciprocal, actualHeight * _mapReciprocal);
        }

        public void ChangeSize(double newWidth, double newHeight)
        {
            _center.X = 0.5 * newWidth;
            _center.Y = 0.5 * newHeight;
            // Uses the reciprocal from the last ZoomLevelChanged; before any zoom it is 0, which
            // gives a zero view size.
            _viewSize = new Size(newWidth * _mapReciprocal, newHeight * _mapReciprocal);
        }

        public void SetViewBounds()
        {
            // The top-left corner of the view is the projected centre minus half the view, scaled
            // to fractions of the map, so the view bounds are in 0 to 1 map units rather than
            // pixels.
            var position = new Point((_scaledProjectedPosition.X - _center.X) * _mapReciprocal, (_scaledProjectedPosition.Y - _center.Y) * _mapReciprocal);
            _viewBounds = new Rect(position, _viewSize);
        }

        public Point GetWorldPosition(Point position)
        {
            return MercatorProjection.Inverse(position, MapSize);
        }

        public void UpdateZoomLevel(double zoomAmount, Point mousePosition)
        {
            var currentZoomLevel = ZoomLevel;
            ZoomLevel newZoomLevel = new ZoomLevel(currentZoomLevel.Value + zoomAmount);
            if (!ZoomLevel.Equals(newZoomLevel))
            {
                // Make sure zooming towards the point of the mouse:
                var vector = (mousePosition - _center) * (1 - Math.Pow(2.0, currentZoomLevel.Value - newZoomLevel.Value));
                // Zooming in one level gives 1 - 2^-1 = 0.5, so a mouse 200 pixels right of centre
                // moves the centre 100 pixels. After the map doubles, the same map point is again
                // 200 pixels from the centre and stays under the mouse.
                UpdateZoomLevel(zoomAmount, vector);
            }
        }

        public void SetMapPositionAndZoomLevel(Rect bounds)
        {
            var position = MercatorProjection.Inverse(new Point(bounds.X + 0.5 * bounds.Width, bounds.Y + 0.5 * bounds.Height));
            // Picks the largest whole zoom at which the bounds fit in both width and height. The
            // offset of 8 treats bounds as fractions of the map, since 2^8 = 256 pixels is the
            // base size. The int cast truncates the value toward zero.
            double zoomLevel = (int)Math.Log(Math.Min(ActualWidth / bounds.Width, ActualHeight / bounds.Height), 2) - 8;
            SetMapPositionAndZoomLevel(position, zoomLevel);
        }

        public void DragMap(Vector vector)
        {
            TrackMethodCalls();
            // Subtracting the drag vector moves the centre opposite to the mouse so the content
            // follows the cursor. X wraps into 0 to MapSize before the conversion to world
            // coordinates.
            var tempProjectedPosition = ScaledProjectedPosition - vector;
            while (tempProjectedPosition.X > MapSize)
            {
                tempProjectedPosition.X -= MapSize;
            }
            while (tempProjectedPosition.X < 0)
            {
                tempProjectedPosition.X += MapSize;
            }
            SetPosition(GetWorldPosition(tempProjectedPosition));
        }

        public Rect[] GetWrappedViewBounds()
        {
            if (_wrappedViewBounds == null)
            {
                _wrappedViewBounds = WrapBounds.Wrap(ViewBounds);
            }
            return _wrappedViewBounds;
        }

        public void ResetWrappedViewBounds()
        {
            _wrappedViewBounds = null;
        }

        public void ZoomToNextLevel(Point mousePosition)
        {
            TrackMethodCalls();
            UpdateZoomLevel(1, mousePosition);
        }

        public void ZoomToPreviousLevel(Point mousePosition)
        {
            TrackMethodCalls();
            UpdateZoomLevel(-1, mousePosition);
        }

        public void SetSize(Size renderSize, double actualWidth, double actualHeight)
        {
            _renderSize = renderSize;
            ActualWidth = actualWidth;
            ActualHeight = actualHeight;
        }

        private void SetMapPositionAndZoomLevel(Point position, double zoomLevel)
        {
            TrackMethodCalls();
            var newZoomLevel = new ZoomLevel(zoomLevel);
            var positionChanged = _position != position;
            var zoomLevelChanged = !ZoomLevel.Equals(newZoomLevel);
            if (positionChanged || zoomLevelChanged) // In order to avoid to many ripple-effects
            {
                // Zoom is applied before position, so OnZoomLevelChanged handlers run before
                // OnPositionChanged handlers. Each setter still checks its own value, so only
                // changed values raise events.
                SetZoomLevel(newZoomLevel);
                SetPosition(position);
            }
        }

        private void UpdateZoomLevel(double zoomAmount, Vector vector)
        {
            var currentZoomLevel = ZoomLevel;
            ZoomLevel newZoomLevel = new ZoomLevel(currentZoomLevel.Value + zoomAmount);
            if (!ZoomLevel.Equals(newZoomLevel))
            {
                // The shift is applied in pixels of the current MapSize, which has not yet been
                // updated for the new zoom, and the longitude is then wrapped into -180 to 180.
                var newPosition = GetWorldPosition(_scaledProjectedPosition + vector);
                while (newPosition.X > 180)
                {
                    newPosition.X -= 360;
                }
                while (newPosition.X < -180)
                {
                    newPosition.X += 360;
                }
                SetMapPositionAndZoomLevel(newPosition, newZoomLevel.Value);
            }
        }
    }
}
