/*
 * Resolves the settings folder under the storage root and asks IO to create "settings" on every
 * read, so callers can write files there directly.
 */
using System.IO;
using Chartplanner.Storage;

namespace Chartplanner.Manager.Settings
{
    public class SettingLocations
    {
        public static string FullFolderPath
        {
            get
            {
                IO.CreateDirectoryIfNotExists("settings");
                return Path.Combine(IO.StorageRootPath, "settings");
            }
        }
    }
}
