/*
 * Covers two parts of theming. The theme manager must call every registered handler once per
 * update. The compiled resources of the assembly that defines DisplayMode must hold each
 * dictionary that is asked for by address. Both test methods build their inputs and then assert;
 * they share no state besides the manager's static registration.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using Chartplanner.Resources.Themes;
using Xunit;

namespace Chartplanner.Tests
{
    public class ThemeTests
    {
        /// <summary>
        /// Counts its UpdateTheme calls, so the test can see that each handler was reached exactly
        /// once.
        /// </summary>
        private class CountingHandler : IThemeHandler
        {
            public int Updates;

            public void UpdateTheme() => Updates++;
        }

        [Fact]
        public void ThemeChangeReachesEveryRegisteredHandler()
        {
            var first = new CountingHandler();
            var second = new CountingHandler();
            // Registration goes through static calls, so the counts are checked per handler rather
            // than as a total of calls.
            AppThemeControlManager.Register(first);
            AppThemeControlManager.Register(second);

            AppThemeControlManager.UpdateTheme();

            Assert.Equal(1, first.Updates);
            Assert.Equal(1, second.Updates);
        }

        [Fact]
        public void DictionariesAskedForByAppAndThemeSwitchAreBuiltUnderTheirAddresses()
        {
            // The list holds two fixed dictionaries plus one theme per DisplayMode name: a mode
            // named X is asked for as Resources/Themes/XTheme.xaml.
            var asked = new[] { "Resources/Icons/Icons.xaml", "Resources/Styles.xaml" }
                .Concat(Enum.GetNames(typeof(DisplayMode)).Select(mode => "Resources/Themes/" + mode + "Theme.xaml"));
            var built = new Hashtable();
            // WPF compiles XAML into BAML inside the g.resources stream, keyed by lower-case path
            // with a .baml extension.
            using (var stream = typeof(DisplayMode).Assembly.GetManifestResourceStream("Chartplanner.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    // Each BAML entry is read as UTF-8 text only so that its key strings can be
                    // searched.
                    built[entry.Key] = new StreamReader((Stream)entry.Value, Encoding.UTF8).ReadToEnd();
                }
            }

            foreach (var address in asked)
            {
                // "Resources/Styles.xaml" is looked up as "resources/styles.baml"; the address is
                // given as the message for a failing assertion.
                Assert.True(built.ContainsKey(address.ToLowerInvariant().Replace(".xaml", ".baml")), address);
            }
            // The NtM weekly pages' stylesheet reads these colours from every theme.
            foreach (var mode in Enum.GetNames(typeof(DisplayMode)))
            {
                var theme = (string)built["resources/themes/" + mode.ToLowerInvariant() + "theme.baml"];
                foreach (var key in new[] { "PrimaryColor", "BaseContentColor", "BaseContrastColor", "PrimaryAccentColor", "SecondaryAccentColor", "TertiaryAccentColor" })
                {
                    // This is a substring search, since BAML keeps resource key names as plain
                    // strings.
                    Assert.Contains(key, theme);
                }
            }
        }
    }
}
