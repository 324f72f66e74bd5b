/*
 * Checks the zip that support receives: the support controller builds it into a given folder from
 * a diagnostics report and, when one exists, the log file. The class runs in the "Database" test
 * collection on DatabaseTestBase. The first test migrates the database and writes a log before
 * building the zip. The second test builds the zip straight away.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.SupportManager;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    [Collection("Database")]
    [Trait("Category", "Database")]
    public class SupportTests : DatabaseTestBase
    {
        // The zip sent to support holds the diagnostics report and the log as it is on disk.
        [Fact]
        public void DiagnosticsZipHoldsTheReportAndTheLog()
        {
            DatabaseMigrator.Migrate();
            // The log is written at the path the logging factory reports, so the zip builder must
            // find it there.
            File.WriteAllText(new LoggingFactory().Function.LogFilePath.Get(), "a logged line");

            var zipPath = new SupportFactory().Controller.CreateDiagnosticsZipArchive.Create(IO.StorageRootPath);

            // The archive is created directly inside the folder handed to Create, here the storage
            // root.
            Assert.Equal(IO.StorageRootPath, Path.GetDirectoryName(zipPath));
            using (var zip = ZipFile.OpenRead(zipPath))
            {
                // Assert.Equal on sequences also checks order: the report entry comes first and
                // the log entry second.
                Assert.Equal(new[] { "diagnostics.txt", "chartplanner.log" }, zip.Entries.Select(e => e.FullName));
                var report = Read(zip.GetEntry("diagnostics.txt"));
                Assert.Contains("[Chartplanner]", report);
                Assert.Contains("ChartplannerVersion: ", report);
                Assert.Contains("StoragePath: " + IO.StorageRootPath, report);
                Assert.Contains("[Operating system]", report);
                Assert.Contains("[Memory]", report);
                // The log entry's text equals the file's, so the log is copied as it stands.
                Assert.Equal("a logged line", Read(zip.GetEntry("chartplanner.log")));
            }
        }

        // Without a log file (nothing logged yet) the zip holds the report alone.
        [Fact]
        public void DiagnosticsZipWithoutLogHoldsTheReportAlone()
        {
            var zipPath = new SupportFactory().Controller.CreateDiagnosticsZipArchive.Create(IO.StorageRootPath);

            using (var zip = ZipFile.OpenRead(zipPath))
            {
                // Nothing has written a log in this test, so only the report is packed.
                Assert.Equal(new[] { "diagnostics.txt" }, zip.Entries.Select(e => e.FullName));
            }
        }

        /// <summary>
        /// Reads a zip entry as text; StreamReader defaults to UTF-8 when no byte order mark is
        /// present.
        /// </summary>
        private static string Read(ZipArchiveEntry entry)
        {
            using (var reader = new StreamReader(entry.Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
