/*
 * The three app display themes: light, dusk and dark.
 */
namespace Chartplanner.Resources.Themes
{
    public enum DisplayMode
    {
        Light,
        Dusk,
        Dark
    }
}
