/*
 * Checks that the holdings service is online, and unlike the bool pings it returns nothing.
 */
namespace Chartplanner.Services.HoldingsService
{
    using System.ServiceModel;
    using Utils.Communication;

    public interface IPingOnlineHoldingService
    {
        void EnsureIsOnline();
    }
}
