/*
 * Downloads permits of one type into a path and installs them.
 */
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Services.PermitsService
{
    public interface IPermitsManager
    {
        void DownloadAndInstallPermits(string destinationPath, PermitType permitType);
    }
}
