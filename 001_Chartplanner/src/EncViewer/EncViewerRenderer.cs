/*
 * Wraps a COM chart-drawing object so it can render charts into WPF images. The constructor
 * creates helper COM objects by class ID and prepares the drawing object with Mercator projection
 * and stored display settings. Callers then set the pixel size, geographic extent and palette, and
 * Render draws the current view into a GDI+ bitmap and returns it as a frozen, PNG-backed
 * BitmapImage. SetSize must run before Render, because Render reads the bitmap size back from the
 * drawing object. The rectangle stored by SetGeographicRect is applied to the drawing object only
 * inside each Render call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using ENCX;
using System.Runtime.InteropServices;
using Chartplanner.Resources.Themes;
using PaletteType = ENCX.PaletteType;
using Size = System.Windows.Size;

namespace Chartplanner.EncViewer
{
    internal class EncViewerRenderer
    {
        private readonly DongleObserver _dongleObserver;
        private readonly S57Draw _s57Draw;

        private Size _renderSize;
        private Rect _geographicRect;

        public EncViewerRenderer()
        {
            Type dongleObserverType = Marshal.GetTypeFromCLSID(new Guid("CB25F656-7CB6-11E1-8889-0024E84637BE"));
            _dongleObserver = (DongleObserver)Activator.CreateInstance(dongleObserverType);

            _s57Draw = InitializeS57Draw();
        }

        public void SetSize(Size renderSize)
        {
            _renderSize = renderSize;

            Type pixelSizeType = Marshal.GetTypeFromCLSID(new Guid("CB25F60B-7CB6-11E1-8889-0024E84637BE"));
            var pixelSize = (PixelSize)Activator.CreateInstance(pixelSizeType);
            // The int cast truncates fractional WPF sizes, so 640.7 x 480.9 becomes 640 x 480
            // pixels.
            pixelSize.Width = (int)_renderSize.Width;
            pixelSize.Height = (int)_renderSize.Height;

            _s57Draw.SetSize(pixelSize);
        }

        public void SetGeographicRect(Rect geographicRect)
        {
            _geographicRect = geographicRect;
        }

        public System.Windows.Media.Imaging.BitmapImage Render()
        {
            // The size comes from the drawing object rather than _renderSize, so SetSize must have
            // been called first. A zero width or height makes the Bitmap constructor throw.
            using (Bitmap bitmap = new Bitmap(_s57Draw.GetSize().Width, _s57Draw.GetSize().Height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // One inch is 0.0254 m, so this is metres per pixel: at 96 DPI it is about
                    // 0.000265 m.
                    _s57Draw.PixelSizeMetres = 0.0254 / graphics.DpiX;
                    SetPositionAndScale();
                    // Drawing goes through a native device context of the bitmap, which is
                    // released before the bitmap is encoded.
                    _s57Draw.Draw(graphics.GetHdc().ToInt32());
                    graphics.ReleaseHdc();

                    return BitMapToBitmapImage(bitmap);
                }
            }
        }

        public void SetTheme()
        {
            DisplayMode displayMode = AppTheme.CurrentDisplayMode;
            // GetPaletteType throws NotImplementedException if the current display mode has no
            // mapped palette.
            _s57Draw.DisplayPalette.PalType = GetPaletteType(displayMode);
        }

        /// <summary>
        /// Maps Dark to the night palette, Dusk to dusk and Light to day; any other value throws.
        /// </summary>
        private ENCX.PaletteType GetPaletteType(DisplayMode displayMode)
        {
            switch (displayMode)
            {
                case DisplayMode.Dark:
                    return PaletteType.PalNight;
                case DisplayMode.Dusk:
                    return PaletteType.PalDusk;
                case DisplayMode.Light:
                    return PaletteType.PalDay;
                default:
                    throw new NotImplementedException($"Palette type for display mode {displayMode} not implemented");
            }
        }

        private S57Draw InitializeS57Draw()
        {
            var s57Draw = EncViewerLibrary.GetS57Draw();
            s57Draw.ProjectionType = S57Projection.S57Projection_Mercator;

            SetupDisplaySettings(s57Draw);
            return s57Draw;
        }

        /// <summary>
        /// When the settings XML file exists, its content is merged into the drawing object's
        /// display settings. Otherwise a settings view model is created and saves its XML, and
        /// nothing is merged into this drawing object on this run.
        /// </summary>
        private void SetupDisplaySettings(S57Draw s57Draw)
        {
            string encViewerSettingsFile = EncViewerLibrary.SettingsXmlFilePath;
            if (File.Exists(encViewerSettingsFile))
            {
                string previousSettings = File.ReadAllText(encViewerSettingsFile);
                s57Draw.DisplaySettings.MergeXML(previousSettings);
            }
            else
            {
                // Initialise settings
                var viewModel = new Settings.EncViewerSettingsViewModel(ChartplannerMapping.MappingControl.MappingEventManager);
                viewModel.SaveXml();
            }
        }

        /// <summary>
        /// Convert Bitmap
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage BitMapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using (var memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

                memoryStream.Position = 0;
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                // OnLoad reads the whole image during EndInit, so the memory stream can be
                // disposed when the using block ends.
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Freezing makes the image immutable, so it can be used from threads other than
                // the one that created it.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }

        private void SetPositionAndScale()
        {
            Type geoRectType = Marshal.GetTypeFromCLSID(new Guid("CB25F5FA-7CB6-11E1-8889-0024E84637BE"));
            var geo = (GeoRect)Activator.CreateInstance(geoRectType);

            // Rect.Bottom is Y plus Height, the larger latitude, so it becomes the northern edge;
            // for example, Y 50 and Height 2 give LatN 52 and LatS 50.
            geo.LatN = _geographicRect.Bottom;
            geo.LatS = _geographicRect.Top;
            geo.LonW = _geographicRect.Left;
            geo.LonE = _geographicRect.Right;

            _s57Draw.SetPositionAndScaleExact(geo);
        }
    }
}
