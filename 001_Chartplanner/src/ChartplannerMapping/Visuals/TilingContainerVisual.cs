/*
 * Covers the current map view with raster tiles from a tile provider, reusing tile visuals that
 * are still in view. SetZoomLevelAndViewBounds splits the map zoom into a whole tiling level plus
 * a scale transform for the fractional part. It calls UpdateTiling when the level or the view
 * bounds change. UpdateTiling computes the tile columns and rows under the view, wraps columns and
 * clamps rows, keeps matching TileVisuals, creates the rest from the provider and removes the
 * unclaimed ones. A theme change clears the provider's bitmap cache and rebuilds every tile.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Chartplanner;
using Chartplanner.Resources.Themes;
using ChartplannerMapping.TileProviders;
using Chartplanner.Mapping.Functions;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.Visuals.ContainerVisuals;

namespace ChartplannerMapping.Visuals
{
    internal class TilingContainerVisual : MappingContainerVisual, IThemeHandler
    {
        private readonly MapView _mapView;
        private double _zoomLevel;
        private Rect _viewBounds;
        /// <summary>
        /// The tile column and row range last laid out, compared against the new range to skip
        /// unchanged work.
        /// </summary>
        private Int32Rect _tilingBounds;
        /// <summary>
        /// Tiles per axis at the tiling level, 1 &lt;&lt; level; it stays 1 until the first zoom
        /// change.
        /// </summary>
        private int _tilingSize = 1;
        private byte _tilingZoomLevel;

        public ProviderBase TileProvider { get; }
        /// <summary>
        /// Set as this visual's Transform, so tiles drawn at a whole level are stretched to the
        /// fractional zoom.
        /// </summary>
        private readonly ScaleTransform _tilingScaleTransform = new ScaleTransform();

        public TilingContainerVisual(ProviderBase tileProvider, MapView mapView, SuspensionManager suspensionManager) : base (mapView, suspensionManager)
        {
            _mapView = mapView;
            TileProvider = tileProvider;
            Transform = _tilingScaleTransform;
        }

        public void UpdateTheme()
        {
            // Passing true for both flags skips the unchanged-range test and disables reuse, so
            // every tile is fetched again.
            TileProvider.ClearBitmapCache();
            UpdateTiling(true, true);
        }

        protected override void UpdateVisuals(Vector offset)
        {
            UpdateImageVisuals(offset, _mapView.ZoomLevel.Value, _mapView.ViewBounds);
        }

        private void UpdateImageVisuals(Vector vector, double zoomLevel, Rect viewBounds)
        {
            SetZoomLevelAndViewBounds(vector, zoomLevel, viewBounds);
            foreach (Visual visual in Children)
            {
                // Children must be nested tiling containers or TileVisuals; anything else throws.
                if (visual is TilingContainerVisual visuals)
                    visuals.UpdateImageVisuals(vector, zoomLevel, viewBounds);
                else if (!(visual is TileVisual))
                    throw new NotImplementedException();
            }
        }

        public void SetZoomLevelAndViewBounds(Vector vector, double zoomLevel, Rect viewBounds)
        {
            Offset = vector;
            var reset = false;
            var themeSwitch = false;
            if (_zoomLevel != zoomLevel)
            {
                _zoomLevel = zoomLevel;
                // The cast truncates, and the level is capped at the provider's maximum. Zoom 5.5
                // gives level 5 and a scale of 2^0.5, about 1.41. Zoom 20 with a maximum of 18
                // gives level 18 and a scale of 4.
                var adjustedZoomLevel = (byte)Math.Min((byte)zoomLevel, TileProvider.MaxZoomLevel);
                // The tiling level adds a shift derived from the provider's tile height, so tiles
                // per axis can differ from 2^zoom.
                var tilingZoomLevel = (byte)(adjustedZoomLevel + GetZoomLevelBitShiftValue.Get((int)TileProvider.TileSize.Height));
                if (_tilingZoomLevel != tilingZoomLevel)
                {
                    _tilingZoomLevel = tilingZoomLevel;
                    _tilingSize = 1 << tilingZoomLevel;
                    // A new tiling level is passed on as forceUpdate, since tiles of the old level
                    // no longer match.
                    reset = true;
                    themeSwitch = true;
                }
                _tilingScaleTransform.ScaleX = _tilingScaleTransform.ScaleY = Math.Pow(2, zoomLevel - adjustedZoomLevel);
            }
            // A view change alone compares the new range with the old one, without forcing.
            if (_viewBounds != viewBounds)
            {
                _viewBounds = viewBounds;
                reset = true;
            }
            if (reset)
                UpdateTiling(themeSwitch);
        }

        private void UpdateTiling(bool forceUpdate, bool forceUpdateAfterSwitchTheme = false)
        {
            var newTiles = new List<Tile>();
            // Multiplying by the tile count turns view bounds into tile indices. With 8 tiles per
            // axis, Left 0.3 and Right 0.6 give columns 2 to 5, a width of 5 - 2 + 1 = 4.
            var j2 = (int)Math.Ceiling(_viewBounds.Bottom * _tilingSize);
            var i1 = (int)Math.Floor(_viewBounds.Left * _tilingSize);
            var i2 = (int)Math.Ceiling(_viewBounds.Right * _tilingSize);
            var j1 = (int)Math.Floor(_viewBounds.Top * _tilingSize);
            // Rows are clamped to the map but columns are not, so columns can run past either side
            // and are wrapped below.
            if (j2 >= _tilingSize)
                j2 = _tilingSize - 1;
            if (j1 < 0)
                j1 = 0;
            // Width and height are inclusive counts of columns and rows.
            var newBounds = new Int32Rect(i1, j1, i2 - i1 + 1, j2 - j1 + 1);
            if (forceUpdate || _tilingBounds != newBounds)
            {
                _tilingBounds = newBounds;
                // A snapshot of the current children. Each tile claimed for reuse is cleared from
                // this array, so what remains at the end is removed.
                var childCount = Children.Count;
                var reusing = new TileVisual[childCount];
                for (var k = 0; k < childCount; k++)
                    reusing[k] = Children[k] as TileVisual;

                // newBounds is a struct copy, so counting its Height down does not touch
                // _tilingBounds.
                for (var j = newBounds.Y; newBounds.Height > 0; newBounds.Height--)
                {
                    // i is the provider column, wrapped into 0 to tiles-1, while x stays the
                    // unwrapped screen column. With 8 tiles and a first column of -2, i starts at
                    // 6 and x at -2, so provider column 6 is drawn left of column 0.
                    var i = newBounds.X;
                    while (i < 0) // Left modulo rollover to keep i within the range 0 thru the tile count of this level
                        i += _tilingSize;
                    while (i >= _tilingSize)
                        i -= _tilingSize;
                    var x = newBounds.X;
                    for (var c = newBounds.Width; c > 0; c--)
                    {
                        DrawingVisual reuseTarget = null;
                        if (!forceUpdateAfterSwitchTheme)
                        {
                            for (var k = 0; k < childCount; k++)
                            {
                                if (reusing[k] != null)
                                {
                                    var tile = reusing[k].Tile;
                                    // A tile is reused only if its level, column and row all
                                    // match.
                                    if (tile.ZoomLevel == _tilingZoomLevel && tile.i == i && tile.j == j)
                                    {
                                        reuseTarget = reusing[k];
                                        reusing[k] = null;
                                        break;
                                    }
                                }
                            }
                        }
                        if (reuseTarget == null)
                        {
                            var tile = new Tile(_tilingZoomLevel, i, j, x, TileProvider.TileSize, null);
                            newTiles.Add(tile);
                        }
                        else
                        {
                            // Reused tiles are repositioned because the same tile can land at a
                            // different unwrapped column.
                            reuseTarget.Offset = new Vector(x * TileProvider.TileSize.Width, j * TileProvider.TileSize.Height);
                        }
                        if (++i == _tilingSize) 
                            i = 0; // RolloverModulo
                        x++;
                    }
                    j++;
                }

                foreach (var tile in newTiles)
                {
                    // Images are requested only after the layout pass, and only for tiles that
                    // could not be reused.
                    tile.ImageSource = TileProvider.GetTile(_tilingZoomLevel, tile.i, tile.j);
                    var tileVisual = new TileVisual(tile);
                    Children.Add(tileVisual);
                    // Tiles sit on a grid of the provider's tile size, placed by the tile's column
                    // c and row j.
                    tileVisual.Offset = new Vector(tile.c * TileProvider.TileSize.Width, tile.j * TileProvider.TileSize.Height);
                }

                // Any child still in the array was not claimed during the pass and leaves the
                // tree.
                for (var k = 0; k < childCount; k++)
                {
                    Children.Remove(reusing[k]);
                }
            }
        }
    }
}
