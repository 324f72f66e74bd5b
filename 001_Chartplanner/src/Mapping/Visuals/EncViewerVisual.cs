/*
 * Draws one image into a fixed frame. Render(ImageSource) stores the image and redraws, replacing
 * earlier content. UpdateVisual sets Scale to the map size and resets Offset to zero, ignoring the
 * map center and projected X, so the image is never panned with the map.
 */
using ChartplannerMapping.Visuals;
using System;
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Mapping.Visuals
{
    internal class EncViewerVisual : MappingVisual
    {
        public override Rect Bounds => throw new NotImplementedException();

        internal override Geometry[] ProjectedCoverage => throw new NotImplementedException();

        public EncViewerVisual(Rect renderFrame)
        {
            _renderFrame = renderFrame;
        }

        public void Render(ImageSource imagesource)
        {
            _imageSource = imagesource;
            Render();
        }

        protected override void Render()
        {
            using (var drawingContext = RenderOpen())
            {
                drawingContext.DrawImage(_imageSource, _renderFrame);
            }
        }

        public override void UpdateVisual(double mapSize, double mapCenter, double scaledProjectedCenterX)
        {
            Scale = mapSize;
            Offset = new Vector(0, 0);
        }

        private Rect _renderFrame;
        private ImageSource _imageSource;
    }
}
