/*
 * Offers three themes and keeps the applied theme and the saved setting in step. The constructor
 * applies the stored theme, or Light for any other value, and then selects the matching entry.
 * Changing the selection applies that theme and writes its name back to the setting.
 */
using System.Collections.Generic;
using System.Linq;
using Chartplanner.Manager.Settings;
using Chartplanner.Resources.Themes;
using Chartplanner.WpfUtils;

namespace Chartplanner.UserControls.Menus
{
    internal class ThemeSwitcherViewModel : ObservableBase
    {
        public ICollection<ThemeViewModel> Themes { get; } = new List<ThemeViewModel>
            {
                new ThemeViewModel(DisplayMode.Light, "ThemeDayIcon"),
                new ThemeViewModel(DisplayMode.Dusk, "ThemeDuskIcon"),
                new ThemeViewModel(DisplayMode.Dark, "ThemeNightIcon"),
            };

        public ThemeSwitcherViewModel()
        {
            // Any stored value other than the three names, such as null or "Sepia", falls back to
            // Light.
            switch (GlobalSettingsManager.GetSetting(s => s.UserSettingTheme))
            {
                case "Light":
                    AppTheme.SetTheme(DisplayMode.Light);
                    break;
                case "Dusk":
                    AppTheme.SetTheme(DisplayMode.Dusk);
                    break;
                case "Dark":
                    AppTheme.SetTheme(DisplayMode.Dark);
                    break;
                default:
                    AppTheme.SetTheme(DisplayMode.Light);
                    break;
            }

            // Single throws if the current mode is not one of the three listed themes. Because
            // _selectedTheme starts as null, this assignment runs the full setter, applying the
            // theme again and saving it.
            SelectedTheme = Themes.Single(t => t.DisplayMode == AppTheme.CurrentDisplayMode);
        }

        private ThemeViewModel _selectedTheme;
        public ThemeViewModel SelectedTheme
        {
            get
            {
                return _selectedTheme;
            }

            set
            {
                // This is a reference comparison, so selecting the entry that is already selected
                // does nothing.
                if (_selectedTheme != value)
                {
                    _selectedTheme = value;
                    RaisePropertyChanged(nameof(SelectedTheme));
                    AppTheme.SetTheme(value.DisplayMode);
                    // The enum name is saved, e.g. DisplayMode.Dusk becomes "Dusk", which the
                    // constructor's switch reads back.
                    GlobalSettingsManager.SaveSetting(s => s.UserSettingTheme = value.DisplayMode.ToString());
                }
            }
        }
    }
}
