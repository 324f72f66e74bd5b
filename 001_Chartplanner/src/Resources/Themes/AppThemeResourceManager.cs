using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Resources.Themes
{
    /// <summary>
    /// Reads theme colours and brushes from the application resources, where App.xaml merges the
    /// dictionary of the current display mode.
    /// </summary>
    public class AppThemeResourceManager : IAppThemeResourceManager
    {
        private const string ThemeFolder = "/Chartplanner;component/Resources/Themes/";

        public Color GetThemeColorResource(string resource)
        {
            return (Color)Application.Current.Resources[resource];
        }

        public Brush GetThemeBrushResource(string resource)
        {
            return (Brush)Application.Current.Resources[resource];
        }

        /// <summary>
        /// Replaces the merged theme dictionary (LightTheme.xaml, DuskTheme.xaml or DarkTheme.xaml)
        /// with the one of the given mode.
        /// </summary>
        internal static void ApplyDisplayMode(DisplayMode displayMode)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            var theme = new ResourceDictionary { Source = new Uri(ThemeFolder + displayMode + "Theme.xaml", UriKind.Relative) };
            var current = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.StartsWith(ThemeFolder));
            if (current == null)
            {
                dictionaries.Add(theme);
            }
            else
            {
                dictionaries[dictionaries.IndexOf(current)] = theme;
            }
        }
    }
}
