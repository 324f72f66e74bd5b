using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Chartplanner.Manager.BackupManager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    /// <summary>
    /// A data folder of the test's own holding a copy of the shipped seed database; the program's
    /// shared context is dropped before and after.
    /// </summary>
    public abstract class DatabaseTestBase : IDisposable
    {
        static DatabaseTestBase()
        {
            WpfTypesForReflection.Install();
            // The runner shadow-copies the managed assemblies only; System.Data.SQLite looks for its
            // native engine beside its own copy.
            var engine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite.Interop.dll");
            var beside = Path.Combine(Path.GetDirectoryName(typeof(SQLiteConnection).Assembly.Location), "SQLite.Interop.dll");
            if (File.Exists(engine) && !File.Exists(beside))
                File.Copy(engine, beside);
        }

        protected DatabaseTestBase()
        {
            IO.OverrideStorageRootForTest();
            try
            {
                DatabaseConnectionManager.ResetEntities();
                CopySeed();
            }
            catch
            {
                IO.CleanupStorageRootForTest();
                throw;
            }
        }

        protected static void CopySeed()
        {
            // As BuildDefaultStorageDirectory.CopyDefaultDatabaseFiles does at the start.
            // (the build puts it beside the executable; the test runner shadow-copies assemblies)
            var seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseConnectionManager.DatabaseFileName);
            if (!File.Exists(DatabaseConnectionManager.DatabaseFullFileName))
                File.Copy(seed, DatabaseConnectionManager.DatabaseFullFileName);
        }

        protected static object Scalar(string sql)
        {
            using (var connection = new SQLiteConnection($"Data source={DatabaseConnectionManager.DatabaseFullFileName};version=3"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            DatabaseConnectionManager.ResetEntities();
            SQLiteConnection.ClearAllPools();
            IO.CleanupStorageRootForTest();
        }
    }

    [Collection("Database")]
    [Trait("Category", "Database")]
    public class DatabaseStartTests : DatabaseTestBase
    {
        // The start: the seed is migrated once (backup made and removed), a second start does nothing.
        [Fact]
        public void SeedIsMigratedAtTheFirstStart()
        {
            DatabaseMigrator.Migrate();

            var settings = DatabaseConnectionManager.Entities.CpSettings.AsNoTracking().Single();
            Assert.Equal(2, settings.LastExecutedDatabaseMigration);
            Assert.Equal(new DateTime(2000, 1, 1), settings.LastUpdate);
            Assert.False(File.Exists(Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup")));
            // The recreated columns are where the model reads them.
            Assert.Empty(DatabaseConnectionManager.Entities.Publication.Where(p => p.PublicationName == "x").ToList());
            Assert.Empty(DatabaseConnectionManager.Entities.Part.Where(p => p.PartName == "x").ToList());

            DatabaseMigrator.Migrate();
            Assert.Equal(2, Convert.ToInt32(Scalar("select LastExecutedDatabaseMigration from CpSettings")));
        }

        [Fact]
        public void DatabaseOfANewerVersionIsRefused()
        {
            DatabaseMigrator.Migrate();
            Scalar("update CpSettings set LastExecutedDatabaseMigration = 3");

            var e = Assert.Throws<Exception>(() => DatabaseMigrator.Migrate());
            Assert.IsType<NotSupportedException>(e.InnerException);
        }

        [Fact]
        public void LockedDatabaseIsRefused()
        {
            using (new FileStream(Path.Combine(IO.StorageRootPath, "dblock.txt"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                var e = Assert.ThrowsAny<Exception>(() => DatabaseMigrator.Migrate());
                Assert.Contains("exclusive lock", e.Message);
            }
        }

        // A backup left by an unfinished migration or update replaces the database at the start.
        [Fact]
        public void LeftBackupIsRestored()
        {
            BackupDatabaseController.Backup();
            Scalar("update CpSettings set EncType = 'changed'");

            BackupDatabaseController.RestoreIfBackupExists();

            Assert.IsType<DBNull>(Scalar("select EncType from CpSettings"));
            Assert.False(File.Exists(Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup")));
        }
    }
}
