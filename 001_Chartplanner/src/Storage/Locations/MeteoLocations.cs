/*
 * Supplies the full path of the Meteo folder under the storage root, creating it on demand.
 */
using System.IO;

namespace Chartplanner.Storage.Locations
{
    public class MeteoLocations
    {
        private const string meteoFolderName = "Meteo";

        public static string MeteoStoragePath
        {
            get
            {
                // StorageMeteoFolderPath already creates the folder through
                // IO.CreateDirectoryIfNotExists; the check below repeats this against the full
                // path before returning it.
                string path = Path.Combine(IO.StorageRootPath, StorageMeteoFolderPath);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }


        private static string StorageMeteoFolderPath
        {
            get
            {
                IO.CreateDirectoryIfNotExists(meteoFolderName);
                return meteoFolderName;
            }
        }
    }
}
