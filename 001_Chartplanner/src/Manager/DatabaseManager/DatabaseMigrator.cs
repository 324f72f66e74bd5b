/*
 * Brings the database up to date by running, in sequence-number order, every known migration
 * numbered above ApplicationInformation.LastExecutedDatabaseMigration. The static Migrate supplies
 * the fixed list, and the internal overload accepts any list. The run is held inside a
 * ChartplannerDatabaseLockHelper. A backup is taken before the first pending migration and removed
 * only after all of them finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chartplanner.Manager.BackupManager;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.DatabaseManager.Migration.Migrations;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Manager.DatabaseManager
{
    public class DatabaseMigrator
    {
        public static void Migrate()
        {
            new DatabaseMigrator().Migrate(new List<IExecuteMigration>
            {
                new Migration1(),
                new Migration2()
            });
        }

        internal void Migrate(IReadOnlyCollection<IExecuteMigration> allKnownMigrations)
        {
            // Rejects a list in which two migrations share a sequence number. For example, 1, 2, 2
            // gives a group of count 2 and throws before the database is touched.
            if (allKnownMigrations.GroupBy(gb => gb.SequenceNumber)
                .Select(s => new { count = s.Count() })
                .Where(a => a.count > 1)
                .Any())
                throw new ArgumentException("There are migrations with non-unique sequence numbers");

            var entities = DatabaseConnectionManager.Entities;
            using (new ChartplannerDatabaseLockHelper())
            {
                try
                {
                    var maxMigrationNumber = allKnownMigrations.Max(gb => gb.SequenceNumber);
                    var lastExecuted = ApplicationInformation.LastExecutedDatabaseMigration;

                    // A stored number above every known migration is refused. For example, 3 with
                    // migrations 1 and 2 throws, and the catch below wraps this exception like any
                    // other.
                    if (maxMigrationNumber < lastExecuted)
                        throw new NotSupportedException($"The Chartplanner database belongs to a newer version of Chartplanner (LastExecutedDatabaseMigration={lastExecuted} LastKnownMigration={maxMigrationNumber})");

                    var migrationsToDo = allKnownMigrations.Where(v => v.SequenceNumber > lastExecuted);

                    if (!migrationsToDo.Any())
                        return;

                    BackupDatabaseController.Backup();

                    foreach (var migration in migrationsToDo.OrderBy(s => s.SequenceNumber))
                    {
                        new LoggingFactory().Controller.CpLogger.Log($"Start migration {migration.SequenceNumber}");

                        migration.Execute(entities.Database);

                        // The number is saved after each migration, so if a later one throws, the
                        // next run starts after the last one that finished.
                        ApplicationInformation.LastExecutedDatabaseMigration = migration.SequenceNumber;

                        new LoggingFactory().Controller.CpLogger.Log($"Finished migration, LastExecutedDatabaseMigration set to {ApplicationInformation.LastExecutedDatabaseMigration}");
                    }

                    // This line is not reached when a migration throws, so the backup stays on
                    // disk in that case.
                    BackupDatabaseController.RemoveBackup();
                }
                catch (Exception e)
                {
                    throw new Exception("Error while while migrating the database: " + e.Message, e);
                }

            }
        }
    }
}
