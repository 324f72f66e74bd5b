/*
 * Pairs a display mode with an icon looked up by key in the application resources; a key that is
 * not found gives a null Icon.
 */
using Chartplanner.Resources.Themes;
using Chartplanner.UserControls.Icons;
using System.Windows;

namespace Chartplanner.UserControls.Menus
{
    public class ThemeViewModel
    {
        public ThemeViewModel(DisplayMode displayMode, string iconName)
        {
            DisplayMode = displayMode;
            Icon = (IconResource)Application.Current.Resources[iconName];
        }

        public DisplayMode DisplayMode { get; }

        public IconResource Icon { get; set; }
    }
}
