using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dalmefen.IsolatedStorage;
using Chartplanner.Helper.Utils.Common;
using Chartplanner.Helper.Utils.Formatter;
using Chartplanner.Manager.FormatManager.Enums;
using Chartplanner.Manager.Settings;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    public class CoreTests
    {
        // A second start with a file argument hands it to the first, which receives it once ready.
        [Fact]
        public void SecondInstanceHandsItsArgumentToThePrimary()
        {
            var name = "ChartplannerTest-" + Guid.NewGuid().ToString("N");
            var primary = new SingleInstanceCoordinator(name);
            var secondary = new SingleInstanceCoordinator(name);
            try
            {
                primary.RegisterInstance();
                secondary.RegisterInstance();
                Assert.True(primary.IsPrimaryInstance());
                Assert.False(secondary.IsPrimaryInstance());

                IList<string> received = null;
                var done = new ManualResetEventSlim();
                primary.RegisterReadyForWork(args => { received = args; done.Set(); });
                secondary.HandOverToPrimaryInstance(new[] { "/tmp/week 12.ntm" });

                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(new[] { "/tmp/week 12.ntm" }, received);
            }
            finally
            {
                secondary.Cleanup();
                primary.Cleanup();
            }
        }

        // At start the settings migration replaces the deprecated sync service address and the old
        // disk-task count; other values stay.
        [Fact]
        public void StartMigratesDeprecatedGlobalSettings()
        {
            IO.OverrideStorageRootForTest();
            try
            {
                GlobalSettingsManager.SaveSetting(s =>
                {
                    s.DatemadirectWcfRestService = Defines.DeprecatedDatemadirectWcfRestService;
                    s.MaxNumOfParallelTasksForDiskAccess = 70;
                    s.RetryPermissionMinutes = 3;
                });

                GlobalSettingsManager.Migrate();

                Assert.Equal(Defines.DefaultDatemadirectWcfRestService, GlobalSettingsManager.GetSetting(s => s.DatemadirectWcfRestService));
                Assert.Equal(11, GlobalSettingsManager.GetSetting(s => s.MaxNumOfParallelTasksForDiskAccess));
                Assert.Equal(3, GlobalSettingsManager.GetSetting(s => s.RetryPermissionMinutes));
            }
            finally
            {
                IO.CleanupStorageRootForTest();
            }
        }

        // With no data path configured, the data folder is the program's isolated storage.
        [Fact]
        public void IsolatedStorageFolderIsFound()
        {
            Assert.True(Directory.Exists(IsolatedStorageDirectory.DirectoryName));
        }

        // Before a USB stick is formatted for an export, its volume label comes from the format and
        // the stick's size is checked: at most 32 GB, at least 7 GB for AVCS and ENC, 1 GB for AIO.
        [Fact]
        public void UsbStickIsCheckedForTheChosenFormat()
        {
            const long gb = 1024L * 1024 * 1024;
            var functions = new FormatMediaFactory().Functions;
            Assert.Equal("M01X01", functions.GetVolumeLabel.Get(FormatEnum.ENC));
            Assert.Equal("M01X01", functions.GetVolumeLabel.Get(FormatEnum.AVCS));
            Assert.Equal("V01X01", functions.GetVolumeLabel.Get(FormatEnum.AIO));

            functions.PrecheckUsb.Precheck(FormatEnum.ENC, "M01X01", 8 * gb);
            functions.PrecheckUsb.Precheck(FormatEnum.AIO, "V01X01", 1 * gb);
            Assert.ThrowsAny<Exception>(() => functions.PrecheckUsb.Precheck(FormatEnum.ENC, "M01X01", 6 * gb));
            Assert.ThrowsAny<Exception>(() => functions.PrecheckUsb.Precheck(FormatEnum.AVCS, "M01X01", 6 * gb));
            Assert.ThrowsAny<Exception>(() => functions.PrecheckUsb.Precheck(FormatEnum.AIO, "V01X01", gb / 2));
            Assert.ThrowsAny<Exception>(() => functions.PrecheckUsb.Precheck(FormatEnum.AIO, "V01X01", 33 * gb));
            Assert.Throws<ArgumentException>(() => functions.PrecheckUsb.Precheck(FormatEnum.AIO, "LABEL-TOO-LONG", 8 * gb));
        }
    }
}
