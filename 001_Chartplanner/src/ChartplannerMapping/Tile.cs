/*
 * Holds one map tile: its zoom level, the integer values i, j and c, a Size, and an image source
 * that, unlike the other values, can be replaced after construction.
 */
using System.Windows;
using System.Windows.Media;

namespace ChartplannerMapping
{
    internal class Tile
    {
        public byte ZoomLevel { get; private set; }
        public int i { get; private set; }
        public int j { get; private set; }
        public int c { get; private set; }
        public Size Size { get; private set; }
        public ImageSource ImageSource { get; set; }

        public Tile(byte zoomLevel, int i, int j, int c, Size size, ImageSource imageSource)
        {
            ZoomLevel = zoomLevel;
            this.i = i;
            this.j = j;
            this.c = c;
            Size = size;
            ImageSource = imageSource;
        }
    }
}
