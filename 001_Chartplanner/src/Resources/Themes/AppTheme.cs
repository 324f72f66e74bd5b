namespace Chartplanner.Resources.Themes
{
    /// <summary>
    /// The display mode the program shows. Setting it swaps the theme's resource dictionary and
    /// then tells every registered theme handler to read its colours again.
    /// </summary>
    public static class AppTheme
    {
        public static DisplayMode CurrentDisplayMode { get; private set; } = DisplayMode.Light;

        public static void SetTheme(DisplayMode displayMode)
        {
            CurrentDisplayMode = displayMode;
            AppThemeResourceManager.ApplyDisplayMode(displayMode);
            AppThemeControlManager.UpdateTheme();
        }
    }
}
