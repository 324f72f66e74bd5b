/*
 * Reads the installed publications version from the name of a single V_* file in the PUBLICATION
 * folder under the storage root, and compares its major number with the version held in global
 * settings.
 */
using System;
using System.IO;
using System.Linq;
using Chartplanner.Manager.Settings;
using static Chartplanner.Storage.IO;

namespace Chartplanner.Modules.Enp
{
    internal static class EnpPublicationsVersionManager
    {
        public static bool IsInstalled()
        {
            return GetCurrentVersion() != null;
        }

        public static bool IsNewVersionAvailable()
        {
            var currentVersion = GetCurrentVersion();

            if (currentVersion == null)
            {
                // When no version is installed, a new one counts as available.
                return true;
            }

            var globalSettingsVersion = GlobalSettingsManager.GetSetting<Version>(s => s.EnpPublicationsVersion);

            // Only Major is compared. An installed 12345678 against a setting of 12345679.0 gives
            // true, and against 12345678.5 gives false. A missing setting gives false.
            return globalSettingsVersion != null && globalSettingsVersion.Major > currentVersion.Major;
        }

        public static Version GetCurrentVersion()
        {
            var datasetFolderPath = Path.Combine(StorageRootPath, @"PUBLICATION");

            if (!Directory.Exists(datasetFolderPath))
            {
                return null;
            }

            // SingleOrDefault throws InvalidOperationException when more than one V_* file exists.
            var versionFile = Directory.GetFiles(datasetFolderPath, @"V_*").SingleOrDefault();

            if (versionFile == null)
            {
                return null;
            }

            var versionTxt = Path.GetFileName(versionFile).Split(new[] { '_' });

            // Takes the first 8 characters after the first underscore of the file name, so
            // "V_12345678.txt" yields major 12345678. Fewer than 8 characters or non-digits
            // make this throw.
            var major = int.Parse(versionTxt[1].Substring(0, 8));
            // Minor is always 0 because only the major number is taken from the file name.
            var minor = 0;

            return new Version(major, minor);
        }
    }
}
