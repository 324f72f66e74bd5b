/*
 * Computes the bounds of one quad tree tile. Get returns them in Web Mercator metres. GetWGS84
 * returns them by inverse-projecting the tile's pixel corners. Tiles smaller than 256 pixels add
 * extra tree levels, using the shift value from GetZoomLevelBitShiftValue.
 */
using System.Windows;

namespace Chartplanner.Mapping.Functions
{
    public static class GetBBoxFromTileRequest
    {
        // Given a zoom level and i, j indexes of a quad tree cell, calculate the bounding box of this cell.

        public static Rect Get(byte zoomLevel, int i, int j, Size tileSize)
        {
            var bits = GetZoomLevelBitShiftValue.Get((int)tileSize.Height);
            // The number of cells per side. At zoom 3 with 128-pixel tiles, bits is 1, so level is
            // 1 << 4 = 16.
            var level = 1 << (zoomLevel + bits);
            // 40075016.68557849 is the span of the Web Mercator x axis in metres, and
            // 20037508.342789244 is half of it. With 16 cells, each cell is about 2504688.5 m
            // wide.
            var resolution = 40075016.68557849 / level;
            // Row j counts down from the top. The rect's Y is the cell's southern edge, so row 0
            // spans from half minus the resolution up to half.
            return new Rect(resolution * i - 20037508.342789244, 20037508.342789244 - resolution * (j + 1), resolution, resolution);
        }

        public static Rect GetWGS84(byte zoomLevel, int i, int j, Size tileSize)
        {
            var bits = GetZoomLevelBitShiftValue.Get((int)tileSize.Height);
            var level = 1 << (zoomLevel + bits);
            // The corners are given in the pixel space of a map that is tileSize times level
            // pixels across.
            var ul = ChartplannerMapping.MercatorProjection.Inverse(tileSize.Width * i, tileSize.Height * (j + 1), tileSize.Width * level);
            var br = ChartplannerMapping.MercatorProjection.Inverse(tileSize.Width * (i + 1), tileSize.Height * j * 1, tileSize.Height * level);
            return new Rect(ul, br);
        }
    }
}
