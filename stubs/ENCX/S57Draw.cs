// Stand-in for the ENCX chart renderer SDK's S57 drawing object: it keeps its view settings and draws no chart (no SENC can be opened).
using System;

namespace ENCX
{
    public class DisplayPalette
    {
        public PaletteType PalType { get; set; }
    }

    public class S57Draw
    {
        private S57Manager _manager;
        private PixelSize _size = new PixelSize();
        private GeoRect _view;

        public double PixelSizeMetres { get; set; }
        public S57Projection ProjectionType { get; set; }
        public S57DisplaySettings DisplaySettings { get; } = new S57DisplaySettings();
        public DisplayPalette DisplayPalette { get; } = new DisplayPalette();

        public void SetManager(S57Manager manager)
        {
            _manager = manager;
        }

        public void SetSize(PixelSize size)
        {
            _size = new PixelSize { Width = size.Width, Height = size.Height };
        }

        public PixelSize GetSize() => new PixelSize { Width = _size.Width, Height = _size.Height };

        public void SetPositionAndScaleExact(GeoRect rect)
        {
            _view = rect;
        }

        /// <summary>
        /// Draws the chart on the device context; the stand-in has no renderer and leaves it as it is.
        /// </summary>
        public void Draw(int hdc)
        {
        }

        public S57DrawnFeature[] FeaturesAtPoint(PixelPoint point)
        {
            GetOpenManager();
            return new S57DrawnFeature[0];
        }

        public void HighlightFeature(S57FeatureIdentifier featureId, bool exclusive)
        {
            GetOpenManager();
        }

        private S57Manager GetOpenManager()
        {
            if (_manager == null)
            {
                throw new InvalidOperationException("No S57 manager is set.");
            }

            _manager.EnsureOpen();
            return _manager;
        }
    }
}
