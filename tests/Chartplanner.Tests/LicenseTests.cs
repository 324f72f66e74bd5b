using System;
using System.IO;
using Chartplanner.License;
using Chartplanner.License.Exceptions;
using Chartplanner.Storage;
using Xunit;

namespace Chartplanner.Tests
{
    public class LicenseTests : IDisposable
    {
        private const string Properties =
            "\"ChartplannerProperties\":{\"ShipId\":4711,\"ShipName\":\"Test\",\"Imo\":9000001,\"ApiKey\":\"k\"," +
            "\"TimeStamp\":\"\\/Date(1700000000000)\\/\",\"ChartplannerFeatures\":[]}";

        public LicenseTests()
        {
            IO.OverrideStorageRootForTest();
            LicenseFactory.Manager.RevertToUnlicensed();
        }

        public void Dispose()
        {
            LicenseFactory.Manager.RevertToUnlicensed();
            IO.CleanupStorageRootForTest();
        }

        // Without a licence file in the data folder the program starts unlicensed.
        [Fact]
        public void StartWithoutLicenceFileRunsUnlicensed()
        {
            var changed = 0;
            Action onChanged = () => changed++;
            LicenseFactory.Manager.LicenseChanged += onChanged;
            try
            {
                LicenseFactory.Manager.Initialize();
            }
            finally
            {
                LicenseFactory.Manager.LicenseChanged -= onChanged;
            }

            Assert.False(LicenseFactory.Manager.IsLicensed);
            Assert.False(LicenseFactory.Manager.IsImpersonationActive);
            Assert.Same(CpLicense.UnlicencedLicense, LicenseFactory.Manager.CurrentLicense);
            Assert.Equal(1, changed);
        }

        // A .cplf whose content is not the expected JSON is refused: no licence file is written and
        // the program stays unlicensed.
        [Fact]
        public void LicenceFileWithUnexpectedContentIsRefused()
        {
            Assert.Throws<LicenseFileContentNotAsExpectedException>(() =>
                LicenseFactory.Manager.ReplaceOwnLicenseWith("{\"Signature\":\"c2lnbmF0dXJl\"}"));
            AssertStillUnlicensed();
        }

        // A .cplf whose signature does not verify is refused. (license.pk, the public key, ships
        // beside the executable and is not in the repository: without it no signature verifies.)
        [Fact]
        public void LicenceFileWhoseSignatureDoesNotVerifyIsRefused()
        {
            Assert.ThrowsAny<Exception>(() =>
                LicenseFactory.Manager.ReplaceOwnLicenseWith("{" + Properties + ",\"Signature\":\"c2lnbmF0dXJl\"}"));
            AssertStillUnlicensed();
        }

        private static void AssertStillUnlicensed()
        {
            Assert.False(File.Exists(LicenseFactory.Manager.LicenseFullFileNameInDataPath));
            Assert.False(LicenseFactory.Manager.IsLicensed);
        }
    }
}
