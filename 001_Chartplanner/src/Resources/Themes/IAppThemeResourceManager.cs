/*
 * Looks up theme colours and brushes by resource name for WPF drawing.
 */
using System.Windows.Media;

namespace Chartplanner.Resources.Themes
{
    public interface IAppThemeResourceManager
    {
        Color GetThemeColorResource(string resource);

        Brush GetThemeBrushResource(string resource);
    }
}
