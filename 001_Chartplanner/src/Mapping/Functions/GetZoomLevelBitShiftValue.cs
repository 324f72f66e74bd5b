/*
 * Maps a tile height to the number of extra quad tree levels it adds relative to 256-pixel tiles.
 * Each halving of the height adds one level, so 64 gives 2.
 */
using System;

namespace Chartplanner.Mapping.Functions
{
    public static class GetZoomLevelBitShiftValue
    {
        public static int Get(int tileHeight)
        {
            switch (tileHeight)
            {
                case 256:
                    return 0;
                case 128:
                    return 1;
                case 64:
                    return 2;
                case 32:
                    return 3;
                case 16:
                    return 4;
                default:
                    // Any other height throws ArgumentException, including heights that are not
                    // powers of two.
                    throw new ArgumentException();
            }
        }
    }
}
