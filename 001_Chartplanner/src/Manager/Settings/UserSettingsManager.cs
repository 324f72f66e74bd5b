/*
 * Reads and writes UserSettings through SettingsManager, in a file named after the current
 * operating system user, so each account keeps its own copy.
 */
using System;
using System.IO;

namespace Chartplanner.Manager.Settings
{
    public static class UserSettingsManager
    {
        public static T GetSetting<T>(Func<UserSettings, T> selector)
        {
            return SettingsManager<UserSettings>.GetSetting(selector, SettingsFullFileName);
        }

        public static void SaveSetting(Action<UserSettings> saveAction)
        {
            SettingsManager<UserSettings>.SaveSetting(saveAction, SettingsFullFileName);
        }

        /// <summary>
        /// The name is recomputed on every call: for user name X the file is usersettings-X.json in
        /// the settings folder.
        /// </summary>
        private static string SettingsFullFileName => Path.Combine(SettingLocations.FullFolderPath, $"usersettings-{Environment.UserName}.json");
    }
}
