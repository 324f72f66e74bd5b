using System;
using System.Collections.Generic;
using System.Threading;
using Chartplanner.Helper.Utils.Common;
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
    }
}
