/*
 * Holds an exclusive handle on dblock.txt in the storage root and treats it as a database lock.
 * The constructor opens the file with FileShare.None and Dispose releases it. While one instance
 * lives, a second one in any process fails with ChartplannerDatabaseLockException.
 */
using System;
using System.IO;
using Chartplanner.Storage;

namespace Chartplanner.Manager.CatalogManager.Controller
{
    internal class ChartplannerDatabaseLockHelper : IDisposable
    {
        public static void ThrowIfDatabaseIsLocked()
        {
            // Takes the lock and releases it at once, so this only proves that no one holds it at
            // this moment.
            using var lockHelper = new ChartplannerDatabaseLockHelper();
        }

        public ChartplannerDatabaseLockHelper()
        {
            try
            {
                var fileName = Path.Combine(IO.StorageRootPath, "dblock.txt");
                fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException e)
            {
                throw new ChartplannerDatabaseLockException(
                    "Cannot get exclusive lock on database in " + IO.StorageRootPath,
                    e);
            }
        }

        public void Dispose()
        {
            fileStream.Close();
            fileStream.Dispose();
        }

        private readonly FileStream fileStream;
    }
}
