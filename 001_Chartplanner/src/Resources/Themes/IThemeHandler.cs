namespace Chartplanner.Resources.Themes
{
    /// <summary>
    /// Required for every UI element that want to be updated when user changes app theme
    /// </summary>
    interface IThemeHandler
    {
        /// <summary>
        /// Called on each registered element when the user switches theme, so it can re-read its
        /// colours.
        /// </summary>
        void UpdateTheme();
    }
}
