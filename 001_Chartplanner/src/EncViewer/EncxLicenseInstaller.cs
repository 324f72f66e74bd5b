/*
 * Installs a license file for the ENC viewer. It picks the viewer license whose InstallationId
 * matches the local installation, writes that license's dongle content to the dongle file and
 * clears the license cache.
 */
using System.IO;
using System.Linq;
using System.Windows;
using Chartplanner.License;
using Chartplanner.License.Model;

namespace Chartplanner.EncViewer
{
    internal class EncxLicenseInstaller
    {
        public bool CanInstallLicense(ICpLicense cpLicense)
        {
            return cpLicense.EncViewerLicenses.Any(evl => evl.InstallationId == EncViewerLibrary.InstallationId);
        }

        public void InstallLicense(ICpLicense cpLicense)
        {
            // Single throws when no entry matches or when more than one does. CanInstallLicense
            // only proves at least one match.
            IEncViewerLicense licenseToInstall = cpLicense.EncViewerLicenses.Single(evl => evl.InstallationId == EncViewerLibrary.InstallationId);
            File.WriteAllText(EncViewerLibrary.DongleFilePath, licenseToInstall.DongleContent);
            EncViewerLibrary.InvalidateLicenseCache();
        }
    }
}
