/*
 * Keeps one backup copy of the database file beside it, under the same name with the extension
 * replaced by ".backup", so a damaged database can be put back. Backup copies the database over
 * any older backup, RemoveBackup deletes the copy, and RestoreIfBackupExists moves the copy back
 * in place of the current file. All three build the backup path in the same way from
 * DatabaseConnectionManager.DatabaseFullFileName.
 */
using System.IO;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Manager.BackupManager
{
    public class BackupDatabaseController
    {
        public static void Backup()
        {
            if (File.Exists(DatabaseConnectionManager.DatabaseFullFileName))
            {
                // Path.ChangeExtension swaps only the last extension, so a database at
                // C:\data\cp.db gets its backup at C:\data\cp.backup.
                string backupName = Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup");
                // Overwrite is true, so a backup left by an earlier run is replaced instead of
                // making File.Copy throw IOException.
                File.Copy(DatabaseConnectionManager.DatabaseFullFileName, backupName, true);
            }
        }

        public static void RemoveBackup()
        {
            string backupName = Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup");
            if (File.Exists(backupName))
                File.Delete(backupName);
        }

        public static void RestoreIfBackupExists()
        {
            string backupName = Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup");
            if (File.Exists(backupName))
            {
                new LoggingFactory().Controller.CpLogger.Log("db backup exists, trying to restore it");
                // The backup is moved, not copied, so after a successful restore a second call
                // finds no backup and does nothing.
                using (new ChartplannerDatabaseLockHelper())
                {
                    // File.Move throws when the target already exists, so the current database has
                    // to be removed first.
                    if (File.Exists(DatabaseConnectionManager.DatabaseFullFileName))
                        File.Delete(DatabaseConnectionManager.DatabaseFullFileName);

                    // We do not run the risk that it already exists...
                    File.Move(backupName, DatabaseConnectionManager.DatabaseFullFileName);
                    new LoggingFactory().Controller.CpLogger.Log("db backup was restored");
                }
            }
        }
    }
}
