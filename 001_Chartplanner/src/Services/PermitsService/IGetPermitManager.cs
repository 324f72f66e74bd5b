/*
 * Fetches permits of one type and reports success, and the progress indicator is optional with a
 * null default.
 */
using Chartplanner.Manager.UserInteraction;
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Services.PermitsService
{
    public interface IGetPermitManager
    {
        bool Get(PermitType permitType, IProgressIndicator progress = null);
    }
}
