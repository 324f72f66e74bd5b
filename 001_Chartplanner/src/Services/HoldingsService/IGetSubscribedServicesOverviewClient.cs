/*
 * Downloads the subscribed-services overview as raw bytes.
 */
namespace Chartplanner.Services.HoldingsService
{
    public interface IGetSubscribedServicesOverviewClient
    {
        byte[] Get();
    }
}
