using System;
using System.Collections.Generic;
using System.Threading;
using Chartplanner.Helper.Utils.Common;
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
    }
}
