/*
 * Draws one map tile's image at the origin, sized to the tile, with a guideline set that snaps its
 * edges to device pixels. It draws on construction and on each Render call, and stays empty while
 * the tile has no image.
 */
using System.Windows;
using System.Windows.Media;

namespace ChartplannerMapping.Visuals
{
    internal class TileVisual : DrawingVisual
    {
        public Tile Tile { get; private set; }
        
        public TileVisual(Tile tile)
        {
            Tile = tile;
            Render();
        }

        public void Render()
        {
            using (DrawingContext context = RenderOpen())
            {
                if (Tile.ImageSource != null)
                {
                    // Guidelines at both edges on each axis align the image boundary with device
                    // pixels.
                    context.PushGuidelineSet(new GuidelineSet(new[] { 0, Tile.Size.Width }, new[] { 0, Tile.Size.Height }));
                    context.DrawImage(Tile.ImageSource, new Rect(Tile.Size));                    
                }
            }
        }
    }
}
