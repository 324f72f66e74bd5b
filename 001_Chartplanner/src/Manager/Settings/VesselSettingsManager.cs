/*
 * Reads and writes VesselSettings through SettingsManager, in a file keyed by the ship id of the
 * current licence.
 */
using System;
using System.IO;

namespace Chartplanner.Manager.Settings
{
    public static class VesselSettingsManager
    {
        public static T GetSetting<T>(Func<VesselSettings, T> selector)
        {
            return SettingsManager<VesselSettings>.GetSetting(selector, SettingsFullFileName);
        }

        public static void SaveSetting(Action<VesselSettings> saveAction)
        {
            SettingsManager<VesselSettings>.SaveSetting(saveAction, SettingsFullFileName);
        }

        /// <summary>
        /// The licence is queried on every access, so a licence with another ShipId switches to a
        /// different file. With ShipId 42, for example, the file is vesselsettings-42.json.
        /// </summary>
        private static string SettingsFullFileName =>
            Path.Combine(SettingLocations.FullFolderPath, $"vesselsettings-{License.LicenseFactory.Manager.CurrentLicense.ShipId}.json");
    }
}
