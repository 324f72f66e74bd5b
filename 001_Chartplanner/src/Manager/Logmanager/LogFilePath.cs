/*
 * Places chartplanner.log in the same storage root as the database file.
 */
using System.IO;
using static Chartplanner.Storage.IO;

namespace Chartplanner.Manager.Logmanager
{
    public class LogFilePath : ILogFilePath
    {
        public string Get()
        {
            return Path.Combine(StorageRootPath, "chartplanner.log");
        }
    }
}
