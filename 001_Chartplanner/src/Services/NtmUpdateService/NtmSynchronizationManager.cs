/*
 * Asks the user for a synchronize method, then runs the synchronization function the factory
 * returns for the chosen communication option. A cancelled dialog ends the call without
 * synchronizing.
 */
using Chartplanner.Manager;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.CatalogManager.Controller;

namespace Chartplanner.Services.NtmUpdateService
{
    public class NtmSynchronizationManager : INtmSynchronizationManager
    {
        public void Synchronize()
        {
            var factory = new NtmUpdateServiceFactory();
            AskForNtmSynchronizeMethodResponse askForUpdateMethodResponse;
            if (!factory.AskForSynchronizeMethod.TryAsk(out askForUpdateMethodResponse))
            {
                return;
            }

            var synchronizeFunction = factory.GetSycnhronizationFunction(askForUpdateMethodResponse.CommunicationOption);
            synchronizeFunction.Synchronize();
        }
    }
}
