/*
 * Runs each database test in its own storage root holding a fresh copy of the seed database, with
 * the shared Entity Framework context dropped before and after. The static constructor puts the
 * native SQLite engine and the seed beside the assemblies actually loaded. The instance
 * constructor redirects storage, resets the context and copies the seed, and Dispose releases
 * every connection before deleting the folder. Tests seed rows with raw SQL through Scalar, drive
 * the migrator, backup restore, JSON dump and outfit model, and read results through the shared
 * context or straight from the file. The "Database" collection makes xUnit run these classes one
 * at a time.
 */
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
        /// <summary>
        /// Runs once, before the first instance of any derived class is built, so both file copies
        /// are done before any test touches the database.
        /// </summary>
        static DatabaseTestBase()
        {
            EntityFrameworkUnderMono.Patch();
            // The runner shadow-copies the managed assemblies only; System.Data.SQLite looks for its
            // native engine beside its own copy.
            var engine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite.Interop.dll");
            var beside = Path.Combine(Path.GetDirectoryName(typeof(SQLiteConnection).Assembly.Location), "SQLite.Interop.dll");
            // Copied only when it sits beside the test assembly and is still missing beside the
            // loaded one; File.Copy without overwrite would throw on a later run if the target
            // already existed.
            if (File.Exists(engine) && !File.Exists(beside))
                File.Copy(engine, beside);
            // The seed database, which the program copies from beside its own assembly.
            var seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseConnectionManager.DatabaseFileName);
            // Same rule as for the engine: a seed already beside the loaded assembly is left as it
            // is.
            var seedBeside = Path.Combine(Path.GetDirectoryName(typeof(DatabaseConnectionManager).Assembly.Location), DatabaseConnectionManager.DatabaseFileName);
            if (File.Exists(seed) && !File.Exists(seedBeside))
                File.Copy(seed, seedBeside);
        }

        /// <summary>
        /// Order matters: the storage root is redirected first, so the context reset and the seed
        /// copy both act on this test's own folder.
        /// </summary>
        protected DatabaseTestBase()
        {
            IO.OverrideStorageRootForTest();
            // A constructor that throws leaves xUnit no instance to dispose, so the folder is
            // removed here before the exception is rethrown.
            try
            {
                // Drops any context from an earlier test, so nothing opened on another folder is
                // reused.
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
            // The start's step: the seed is copied into the data folder when no database is there.
            BuildDefaultStorageDirectory.CopyDefaultDatabaseFiles();
        }

        protected static object Scalar(string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection($"Data source={DatabaseConnectionManager.DatabaseFullFileName};version=3"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    for (var i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }

                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// The context goes first so it lets go of its connection, then the pools are cleared so no
        /// pooled handle keeps the file open; an open handle would block deleting the folder.
        /// </summary>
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
            // Level 2 is the highest this migrator reaches; the refusal test below treats 3 as
            // newer than it knows.
            Assert.Equal(2, settings.LastExecutedDatabaseMigration);
            Assert.Equal(new DateTime(2000, 1, 1), settings.LastUpdate);
            // The backup is the database path with its extension changed to .backup; its absence
            // shows the migration finished and removed it.
            Assert.False(File.Exists(Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup")));
            // The recreated columns are where the model reads them.
            Assert.Empty(DatabaseConnectionManager.Entities.Publication.Where(p => p.PublicationName == "x").ToList());
            Assert.Empty(DatabaseConnectionManager.Entities.Part.Where(p => p.PartName == "x").ToList());

            // A second run must change nothing; the level is read from the file itself rather than
            // through the context that served the earlier reads.
            DatabaseMigrator.Migrate();
            Assert.Equal(2, Convert.ToInt32(Scalar("select LastExecutedDatabaseMigration from CpSettings")));
        }

        [Fact]
        public void DatabaseOfANewerVersionIsRefused()
        {
            DatabaseMigrator.Migrate();
            // Makes the database look written by a newer program by setting the level one above
            // what this migrator reaches.
            Scalar("update CpSettings set LastExecutedDatabaseMigration = @p0", 3);

            // Migrate wraps the NotSupportedException for the too-new level in a plain Exception,
            // so the exact outer type and the inner type are both checked.
            var e = Assert.Throws<Exception>(() => DatabaseMigrator.Migrate());
            Assert.IsType<NotSupportedException>(e.InnerException);
        }

        [Fact]
        public void LockedDatabaseIsRefused()
        {
            // Holds dblock.txt in the storage root open with no sharing for as long as Migrate
            // runs, so the program cannot take it and has to refuse to start.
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
            // Backup first, then change the database, so the restore can only pass by putting the
            // earlier file back.
            BackupDatabaseController.Backup();
            Scalar("update CpSettings set EncType = @p0", "changed");

            BackupDatabaseController.RestoreIfBackupExists();

            // The seed's original value is back, and the backup file was used up by the restore.
            Assert.Equal("AVCS", Scalar("select EncType from CpSettings"));
            Assert.False(File.Exists(Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup")));
        }
    }
}

namespace Chartplanner.Tests
{
    using Chartplanner.Manager.TestManager;
    using Newtonsoft.Json.Linq;

    [Collection("Database")]
    [Trait("Category", "Database")]
    public class DatabaseDumpTests : DatabaseTestBase
    {
        // /Dump: the publications with their parts, corrections and outfits as dump.json.
        [Fact]
        public void DumpHoldsPublicationsWithPartsCorrectionsAndOutfits()
        {
            DatabaseMigrator.Migrate();
            // Parameters bind in order from @p0 to @p21. The tables hold no rows after migration
            // (the dump holds a single publication), so each first row gets id 1 and the literal
            // 1s given as PublicationId, NtmCorrectionId and NtmOutfitId point at the rows
            // inserted just before. The correction is stored with Corrected 0 and Inforce 1.
            Scalar(@"insert into Publication (Publication, Type, Edition, Cancelled) values (@p0, @p1, @p2, @p3);
                     insert into Part (Part, Edition, PublicationId, Coverage) values (@p4, @p5, @p6, @p7);
                     insert into NtmCorrection (Notice, Week, Year, Corrected, PublicationId, Inforce, NtmCorrectionType) values (@p8, @p9, @p10, @p11, @p12, @p13, @p14);
                     insert into NtmCorrectionGraphic (NtmCorrectionId, Type, Url) values (@p15, @p16, @p17);
                     insert into NtmOutfit (Name, IsActive) values (@p18, @p19);
                     insert into NtmOutfitItem (NtmOutfitId, PublicationId) values (@p20, @p21);", "2182", "PAPER", "3", 0, "A", "1", 1, new byte[] { 0x02, 0x00, 0x00, 0x00, 0x00, 0x40, 0x00, 0x00, 0x00, 0x40, 0x00, 0x00, 0x40, 0x40, 0x00, 0x00, 0x80, 0x40 }, "1234", 5, 2021, 0, 1, 1, 1, 1, "tracing", "202105/t.pdf", "Bridge", 1, 1, 1);
            // Drops the shared context so the dump reads the rows inserted behind its back rather
            // than anything it had cached.
            DatabaseConnectionManager.ResetEntities();

            new CreateDatabaseOuput(IO.StorageRootPath).CreateJsonFromDatabase();

            var publication = JArray.Parse(File.ReadAllText(Path.Combine(IO.StorageRootPath, "dump.json"))).Single();
            Assert.Equal("2182", (string)publication["PublicationName"]);
            // The Coverage blob bound as @p7 comes out in the dump as this text.
            Assert.Equal("POLYGON ((2 2, 4 3))", (string)publication["Parts"][0]["Polygon"]);
            Assert.Equal("1234", (string)publication["NtmCorrection"][0]["Notice"]);
            Assert.Equal("tracing", (string)publication["NtmCorrection"][0]["NtmCorrectionGraphic"][0]["Type"]);
            // Built from publication, notice, year and week joined by ~: 2182, 1234, 2021 and 5
            // give 2182~1234~2021~5.
            Assert.Equal("2182~1234~2021~5", (string)publication["NtmCorrection"][0]["HashKey"]);
            Assert.Equal("Bridge", (string)publication["NtmOutfit"][0]["Name"]);
            // The one correction was stored with Corrected 0, and the dump counts it as open.
            Assert.Equal(1, (int)publication["OpenCorrections"]);
        }
    }
}

namespace Chartplanner.Tests
{
    using Chartplanner.DbModel;

    [Collection("Database")]
    [Trait("Category", "Database")]
    public class OutfitTests : DatabaseTestBase
    {
        // "< All active outfits >": the publications of every active outfit, once each, with their
        // corrections.
        [Fact]
        public void ActiveOutfitCombinesThePublicationsOfTheActiveOutfits()
        {
            DatabaseMigrator.Migrate();
            // Ids follow insert order: publications 2182 = 1, 1610 = 2, 5011 = 3; outfits Bridge =
            // 1 and Spare = 2 are active, Old = 3 is not. The items put 2182 in Bridge and Spare,
            // 1610 in Spare and 5011 only in Old, and the one correction belongs to 2182.
            Scalar(@"insert into Publication (Publication, Type) values (@p0, @p1), (@p2, @p3), (@p4, @p5);
                     insert into NtmCorrection (Notice, Week, Year, PublicationId) values (@p6, @p7, @p8, @p9);
                     insert into NtmOutfit (Name, IsActive) values (@p10, @p11), (@p12, @p13), (@p14, @p15);
                     insert into NtmOutfitItem (NtmOutfitId, PublicationId) values (@p16, @p17), (@p18, @p19), (@p20, @p21), (@p22, @p23);", "2182", "PAPER", "1610", "PAPER", "5011", "PAPER", "1234", 5, 2021, 1, "Bridge", 1, "Spare", 1, "Old", 0, 1, 1, 2, 1, 2, 2, 3, 3);

            var publications = new ActiveOutfit().Publication.OrderBy(p => p.PublicationName).ToList();

            // 2182 sits in two active outfits yet appears once, and 5011 drops out with its
            // inactive outfit; ordering by name puts 1610 first, so index 1 is 2182 with its
            // correction.
            Assert.Equal(new[] { "1610", "2182" }, publications.Select(p => p.PublicationName));
            Assert.Equal("1234", publications[1].NtmCorrection.Single().Notice);
        }

        // Publications added or removed through an outfit's bindable list are stored.
        [Fact]
        public void PublicationProxyChangesAreStored()
        {
            DatabaseMigrator.Migrate();
            // Publication 2182 gets id 1 and 1610 gets id 2; the outfit starts out holding only
            // 1610.
            Scalar(@"insert into Publication (Publication, Type) values (@p0, @p1), (@p2, @p3);
                     insert into NtmOutfit (Name, IsActive) values (@p4, @p5);
                     insert into NtmOutfitItem (NtmOutfitId, PublicationId) values (@p6, @p7);", "2182", "PAPER", "1610", "PAPER", "Bridge", 1, 1, 2);
            var entities = DatabaseConnectionManager.Entities;
            var outfit = entities.NtmOutfit.Single();

            outfit.PublicationProxy.Add(entities.Publication.Single(p => p.PublicationName == "2182"));
            outfit.RemovePublicationProxyEventListerners();
            outfit.PublicationProxy.Remove(outfit.PublicationProxy.Single(p => p.PublicationName == "1610"));
            entities.SaveChanges();

            // After the add and the remove only 2182's row is left; SQLite hands integers back as
            // Int64, hence 1L.
            Assert.Equal(1L, Scalar("select PublicationId from NtmOutfitItem"));
        }
    }
}
