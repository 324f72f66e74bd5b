using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Chartplanner.EncViewer;
using Chartplanner.ExternalSoftware.AdpSdkManager;
using Chartplanner.License;
using Chartplanner.Storage;
using Dalmefen.Helpers.Net.Exceptions;
using Dalmefen.Helpers.Utils.Zip;
using Xunit;

namespace Chartplanner.Tests
{
    /// <summary>
    /// Jobs that rest on outside programs and SDKs: 7-Zip, and the stand-ins in stubs/ (chart
    /// viewer licence, ADP status, Squirrel install events).
    /// </summary>
    public class StubJobsTests
    {
        // Datasets, .ntm packages and catalog updates arrive as 7z archives and are extracted by 7-Zip.
        [Fact]
        public void SevenZipPackageIsExtracted()
        {
            var dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "note.txt"), "NtM week 12");
            var archive = Path.Combine(dir, "package.7z");
            Run7z($"a -t7z \"{archive}\" \"{Path.Combine(dir, "note.txt")}\"");

            new ZevenZipCompressFiles().Extract(archive, Path.Combine(dir, "out"));

            Assert.Equal("NtM week 12", File.ReadAllText(Path.Combine(dir, "out", "note.txt")));
        }

        // A damaged download must not pass as extracted: 7-Zip's exit code becomes a ProcessException.
        [Fact]
        public void DamagedArchiveFailsWithProcessException()
        {
            var dir = NewFolder();
            var archive = Path.Combine(dir, "damaged.7z");
            File.WriteAllText(archive, "not an archive");

            Assert.Throws<ProcessException>(() => new ZevenZipCompressFiles().Extract(archive, Path.Combine(dir, "out")));
        }

        // Without a valid dongle file the chart viewer is not licensed, so the ENC layer stays off.
        [Fact]
        public void ChartViewerIsNotLicensedWithoutValidDongleFile()
        {
            IO.OverrideStorageRootForTest();
            try
            {
                LicenseFactory.Manager.RevertToUnlicensed();
                File.WriteAllText(EncViewerLibrary.DongleFilePath, "not a licence");
                EncViewerLibrary.InvalidateLicenseCache();

                Assert.False(EncViewerLibrary.HasValidLicense());
            }
            finally
            {
                EncViewerLibrary.InvalidateLicenseCache();
                IO.CleanupStorageRootForTest();
            }
        }

        // Without the publisher's SDK, ADP reads as not installed (so not activated), and the
        // release at exit and on pause passes.
        [Fact]
        public void AdpReadsNotInstalledAndReleasesAtExit()
        {
            IO.OverrideStorageRootForTest();
            try
            {
                var helper = new AdpSdkHelper();

                Assert.Null(helper.GetAdpAppVersion());
                helper.ReleaseSdkObjects();
            }
            finally
            {
                IO.CleanupStorageRootForTest();
            }
        }

        // A plain start (not installed by Squirrel: no Update.exe above the program) runs with
        // software updates disabled and does not exit for a setup event.
        [Fact]
        public void PlainStartIsNotSquirrelInstalled()
        {
            var handleSetupEvents = typeof(Program).GetMethod("HandleSetupEvents", BindingFlags.NonPublic | BindingFlags.Static);
            var args = new object[] { true };

            Assert.False((bool)handleSetupEvents.Invoke(null, args));
            Assert.False((bool)args[0]);
        }

        private static string NewFolder() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private static void Run7z(string arguments)
        {
            Process process;
            try
            {
                process = Process.Start(new ProcessStartInfo("7z", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            }
            catch (Win32Exception)
            {
                process = Process.Start(new ProcessStartInfo("7zz", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            }

            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }
    }
}
