/*
 * Checks that a catalog update package is loaded into the database: the full catalog lands in the
 * tables, a package whose checksum file does not match is refused, and a failed update leaves the
 * next one working. It also checks that a later incremental package edits, blocks, cancels and
 * withdraws what the first one stored. Each test builds its own package with Catalog and Package,
 * runs it through SilentCatalogUpdate or ProcessChartplannerDbUpdate, and then reads the stored
 * entities back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using Chartplanner.Helper.Net.Md5;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.CatalogManager.DomainEntities;
using Chartplanner.Manager.CatalogManager.Validators;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.TestManager;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    /// <summary>
    /// xUnit runs test classes in the same named collection one after another, so these tests never
    /// share the database in parallel.
    /// </summary>
    [Collection("Database")]
    [Trait("Category", "Database")]
    public class CatalogUpdateTests : DatabaseTestBase
    {
        public CatalogUpdateTests()
        {
            // xUnit creates a new instance for each test, so the schema is migrated before every
            // test.
            DatabaseMigrator.Migrate();
        }

        // The update service sends UTC dates ("\/Date(ms)\/").
        private static DateTime Utc(int year, int month, int day) => new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The catalog has two publications: paper chart 2182 with one part, and AVCS cell GB100
        /// replaced by GB101. It also has one in-force NTM on 2182 with a tracing graphic, one
        /// contextual layer with one part, one WMS layer and ADP version 5.1. Its TillDate is what
        /// the first test expects as LastUpdate.
        /// </summary>
        private static ChartplannerUpdates Catalog()
        {
            // These bytes are used for the coverage of the chart, its part and the layer part.
            var coverage = new byte[] { 1, 0, 0, 0, 0, 64, 0, 0, 64, 64 };
            return new ChartplannerUpdates
            {
                FromDate = Utc(2000, 1, 1),
                TillDate = Utc(2021, 2, 1),
                EncType = "AVCS",
                FullCatalog = true,
                Publications = new[]
                {
                    new Publication { Number = "2182", Type = "PAPER", Edition = "3", Description = "North Sea", Coverage = coverage, AuditDate = Utc(2021, 1, 1),
                        Parts = new[] { new Part { ID = "A", Edition = "1", Description = "Inset", Layer = "1", ScaleOrUsageBand = "50000", Coverage = coverage } },
                        PublicationReplacedBy = new string[0] },
                    new Publication { Number = "GB100", Type = "AVCS", Edition = "7", Description = "Dover", AuditDate = Utc(2021, 1, 1), PublicationReplacedBy = new[] { "GB101" } }
                },
                Ntms = new[]
                {
                    new Ntm { Number = "1234", Week = 5, Year = 2021, Inforce = true, Type = "ChartUpdate", Publication = "2182", AuditDate = Utc(2021, 1, 1),
                        NtmGraphics = new[] { new NtmGraphic { Url = "202105/t.pdf", GraphicType = "tracing" } } }
                },
                ContextualLayers = new[]
                {
                    new ContextualLayer { Guid = "c1", Name = "ECA", MenuColor = "#FF0000", AuditDate = Utc(2021, 1, 1),
                        ContextualLayerParts = new[] { new ContextualLayerPart { Guid = "p1", Name = "North Sea ECA", Coverage = coverage,
                            ValidFrom = Utc(2020, 1, 1), ValidUntil = Utc(2030, 1, 1), AuditDate = Utc(2021, 1, 1) } } }
                },
                WmsLayers = new[]
                {
                    new WmsLayer { Guid = "w1", Name = "Weather", MenuColor = "#0000FF", Url = "http://127.0.0.1/wms", AuditDate = Utc(2021, 1, 1), MaxZoomLevel = 9 }
                },
                ThirdpartySwVersions = new[] { new ThirdPartySwVersion { Software = "ADP", Version = new Version(5, 1) } }
            };
        }

        // A .cpupdate: a 7z archive with version6/<EncType>/dbupdate and its dbupdate.md5.
        private static string Package(ChartplannerUpdates catalog, string md5 = null)
        {
            // Tests that build a second package delete this folder and the archive first, so the
            // new archive is not an update of the old one.
            var folder = Path.Combine(IO.StorageRootPath, "package");
            var dbupdate = Path.Combine(folder, "version6", catalog.EncType, "dbupdate");
            Directory.CreateDirectory(Path.GetDirectoryName(dbupdate));
            using (var stream = File.Create(dbupdate))
                new DataContractJsonSerializer(typeof(ChartplannerUpdates)).WriteObject(stream, catalog);
            // By default the checksum is computed from the dbupdate just written; a caller-given
            // value replaces it.
            File.WriteAllText(dbupdate + ".md5", md5 ?? Md5.Create(dbupdate));

            var package = Path.Combine(IO.StorageRootPath, "catalog.cpupdate");
            // Looks for an executable named 7z or 7zz in each PATH directory in order; if none
            // exists, First throws and the test fails.
            var sevenZipCommand = Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator)
                .SelectMany(dir => new[] { Path.Combine(dir, "7z"), Path.Combine(dir, "7zz") }).First(File.Exists);
            // Running in the package folder makes the archive entries start at version6; "a -t7z"
            // adds them to a 7z archive.
            using (var sevenZip = Process.Start(new ProcessStartInfo(sevenZipCommand, $"a -t7z \"{package}\" version6") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Standard output is drained before waiting, so a full redirected pipe cannot
                // block 7z before it exits.
                sevenZip.StandardOutput.ReadToEnd();
                sevenZip.WaitForExit();
            }
            return package;
        }

        // /silent-catalogupdate <file>: the package fills the catalog tables.
        [Fact]
        public void SilentCatalogUpdateFillsTheCatalog()
        {
            new SilentCatalogUpdate().Update(Package(Catalog()));

            DatabaseConnectionManager.ResetEntities();
            var entities = DatabaseConnectionManager.Entities;
            var chart = entities.Publication.Single(p => p.PublicationName == "2182");
            Assert.Equal("A", chart.Part.Single().PartName);
            Assert.Equal("tracing", chart.NtmCorrection.Single().NtmCorrectionGraphic.Single().Type);
            // ReplacedByString holds the PublicationReplacedBy entry of GB100.
            Assert.Equal("GB101", entities.Publication.Single(p => p.PublicationName == "GB100").ReplacedByString);
            Assert.Equal("North Sea ECA", entities.ContextualLayer.Single().ContextualLayerPart.Single().Name);
            Assert.Equal("Weather", entities.WmsLayer.Single().Name);
            // LastUpdate is the catalog's TillDate of 2021-02-01.
            Assert.Equal(Utc(2021, 2, 1), entities.CpSettings.Single().LastUpdate);
            Assert.False(File.Exists(Path.ChangeExtension(DatabaseConnectionManager.DatabaseFullFileName, ".backup")));
            // The setting comes back as four parts: new Version(5, 1) has build and revision -1,
            // so it would not equal 5.1.0.0.
            Assert.Equal(new Version(5, 1, 0, 0), GlobalSettingsManager.GetSetting(s => s.AdpSwVersion));
        }

        [Fact]
        public void PackageWithAWrongChecksumIsRefused()
        {
            var package = Package(Catalog(), md5: "00000000000000000000000000000000");

            // Written in full because System.IO, which is also imported, has its own
            // InvalidDataException.
            Assert.Throws<Chartplanner.Manager.CatalogManager.Validators.InvalidDataException>(() => new ProcessChartplannerDbUpdate(new ConfirmSwitchCatalogType()).Process(package));
            // A refused package leaves no publication behind.
            Assert.Empty(DatabaseConnectionManager.Entities.Publication.ToList());
        }

        // An update that fails half-way leaves the shared context usable for the next one.
        [Fact]
        public void UpdateAfterAFailedUpdateSucceeds()
        {
            var failing = Catalog();
            // A publication without a number makes the import throw part-way; ThrowsAny accepts
            // any exception type.
            failing.Publications[1].Number = null;
            Assert.ThrowsAny<Exception>(() => new SilentCatalogUpdate().Update(Package(failing)));
            Directory.Delete(Path.Combine(IO.StorageRootPath, "package"), true);
            File.Delete(Path.Combine(IO.StorageRootPath, "catalog.cpupdate"));

            new SilentCatalogUpdate().Update(Package(Catalog()));

            DatabaseConnectionManager.ResetEntities();
            // Both publications of the good catalog are stored, so the failed attempt did not
            // block the second one.
            Assert.Equal(2, DatabaseConnectionManager.Entities.Publication.Count());
        }

        // A second update changes, replaces and removes what the first brought.
        [Fact]
        public void LaterUpdateChangesTheStoredCatalog()
        {
            new SilentCatalogUpdate().Update(Package(Catalog()));
            var update = Catalog();
            // The update continues where the first one ended and covers the following seven days,
            // as an incremental rather than a full catalog.
            update.FromDate = update.TillDate;
            update.TillDate = update.TillDate.AddDays(7);
            update.FullCatalog = false;
            update.Publications[0].Edition = "4";
            update.Publications[0].Parts = new Part[0];
            // Blocking GB100 takes it out of the stored catalog, which is why a single publication
            // is expected below.
            update.Publications[1].IsBlocked = true;
            update.Ntms[0].Inforce = false;
            update.Ntms[0].CancelledWeek = 6;
            update.Ntms[0].CancelledYear = 2021;
            update.ContextualLayers[0].ContextualLayerParts[0].IsWithdrawn = true;
            update.WmsLayers[0].IsWithdrawn = true;
            Directory.Delete(Path.Combine(IO.StorageRootPath, "package"), true);
            File.Delete(Path.Combine(IO.StorageRootPath, "catalog.cpupdate"));

            new SilentCatalogUpdate().Update(Package(update));

            DatabaseConnectionManager.ResetEntities();
            var entities = DatabaseConnectionManager.Entities;
            // Only chart 2182 remains, with edition 4 and no parts.
            var chart = entities.Publication.Single();
            Assert.Equal("4", chart.Edition);
            Assert.Empty(chart.Part);
            // The cancelled NTM is kept on the chart, with its cancellation week stored.
            Assert.Equal(6, chart.NtmCorrection.Single().CancelledWeek);
            // The withdrawn layer part and the withdrawn WMS layer are removed, while the
            // contextual layer itself stays.
            Assert.Empty(entities.ContextualLayer.Single().ContextualLayerPart);
            Assert.Empty(entities.WmsLayer.ToList());
        }
    }
}
