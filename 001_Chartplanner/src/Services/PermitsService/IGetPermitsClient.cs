/*
 * Downloads permits of one type into the given destination file.
 */
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Services.PermitsService
{
    public interface IGetPermitsClient
    {
        void DownloadPermits(string destinationFile, PermitType permitType);
    }
}
