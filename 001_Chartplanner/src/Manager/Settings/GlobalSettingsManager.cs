/*
 * Gives typed access to GlobalSettings stored in settings.json in the settings folder. Every read
 * and write goes to SettingsManager, which reloads the file on each call. Migrate upgrades two
 * outdated stored values in place.
 */
using System;
using System.IO;

namespace Chartplanner.Manager.Settings
{
    public static class GlobalSettingsManager
    {
        public static int RetryDelaySeconds
        {
            get
            {
                var s = GetSetting(s => s.RetryDelaySeconds);
                // Caps the value at 5 seconds: a stored 10 reads as 5 and a stored 3 as 3. The
                // setter saves the raw value, so reading it back may not return what was set.
                return Math.Min(5, s);
            }
            set => SaveSetting(s => s.RetryDelaySeconds = value);
        }

        /// <summary>
        /// A null, empty or whitespace path counts as unset.
        /// </summary>
        public static bool IsSetEncExportPath => !string.IsNullOrWhiteSpace(GetSetting(s => s.EncExportPath));

        public static T GetSetting<T>(Func<GlobalSettings, T> selector)
        {
            return SettingsManager<GlobalSettings>.GetSetting(selector, SettingsFullFileName);
        }

        public static void SaveSetting(Action<GlobalSettings> saveAction)
        {
            SettingsManager<GlobalSettings>.SaveSetting(saveAction, SettingsFullFileName);
        }

        /// <summary>
        /// Rewrites the file from a fresh load, which fills in defaults for properties the file
        /// lacks. If the file is absent, it is created with all defaults.
        /// </summary>
        public static void Save()
        {
            SettingsManager<GlobalSettings>.Save(SettingsFullFileName);
        }

        private static string SettingsFullFileName => Path.Combine(SettingLocations.FullFolderPath, "settings.json");

        /// <summary>
        /// Each check loads, then saves only on a match. Running Migrate again changes nothing once
        /// both values are upgraded.
        /// </summary>
        internal static void Migrate()
        {
            if (GetSetting(s => s.DatemadirectWcfRestService) == Defines.DeprecatedDatemadirectWcfRestService)
            {
                SaveSetting(s => s.DatemadirectWcfRestService = Defines.DefaultDatemadirectWcfRestService);
            }

            if (GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess) == 70)
            {
                SaveSetting(s => s.MaxNumOfParallelTasksForDiskAccess = 11);
            }
        }
    }
}
