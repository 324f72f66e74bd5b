using System;
using System.Net;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    public class WebRetryTests
    {
        // A download in "retry only once" mode gets one more attempt after a web failure; a second
        // failure stops it with the failure inside, and other faults are not retried.
        [Fact]
        public void DownloadIsRetriedOnceOnAWebFailure()
        {
            IO.OverrideStorageRootForTest();
            try
            {
                var helper = new DownloadRetryHelper();
                var attempts = 0;
                helper.DoWithRetries(() => { if (++attempts == 1) throw new WebException("down"); }, WebRetryMode.AutoRetryPeriodOnlyOnce, "test");
                Assert.Equal(2, attempts);

                attempts = 0;
                var ex = Assert.Throws<RetryNotAllowedException>(() => helper.DoWithRetries(() => { attempts++; throw new WebException("down"); }, WebRetryMode.AutoRetryPeriodOnlyOnce, "test"));
                Assert.Equal(2, attempts);
                Assert.IsType<WebException>(ex.InnerException);

                attempts = 0;
                Assert.Throws<InvalidOperationException>(() => helper.DoWithRetries(() => { attempts++; throw new InvalidOperationException(); }, WebRetryMode.AutoRetryPeriodOnlyOnce, "test"));
                Assert.Equal(1, attempts);
            }
            finally
            {
                IO.CleanupStorageRootForTest();
            }
        }
    }
}
