using System.Windows.Media;

namespace Chartplanner.UserControls.Icons
{
    /// <summary>
    /// A named icon in the resource dictionaries: the path geometry that icon buttons, menus,
    /// cards and windows draw, filled with the theme's content brush.
    /// </summary>
    public class IconResource
    {
        public Geometry Geometry { get; set; }
    }
}
