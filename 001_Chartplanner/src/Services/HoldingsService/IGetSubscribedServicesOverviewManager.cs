/*
 * Saves the subscribed-services overview into a directory and gives its folder and the current
 * ship's file path.
 */
namespace Chartplanner.Services.HoldingsService
{
    public interface IGetSubscribedServicesOverviewManager
    {
        bool Get(string dirNameToSaveTheFile);

        string GetSubscribedServicesFolder { get; }

        string GetSubscribedServicesFullFileNameOfCurrentShip();
    }
}
