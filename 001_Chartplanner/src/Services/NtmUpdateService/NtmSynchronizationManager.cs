using Chartplanner.Manager;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.SystemInformation;
using Chartplanner.Manager.UserInteractionManagement;
using Chartplanner.Services.CryptSigning;
using Chartplanner.Services.DownloadService;
using Chartplanner.Services.UpdateService.UpdateInfo;
using Chartplanner.Services.UpdateWebservice;
using DalmefenUpdateSystems;
using Dalmefen.Helpers.Diagnostics;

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
