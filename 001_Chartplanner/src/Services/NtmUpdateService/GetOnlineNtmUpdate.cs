/*
 * Runs an online NtM update as a background task and picks between a weekly incremental update and
 * a complete dataset, depending on how many weeks the local data lags. The incremental path first
 * saves system information and synchronizes outfits, then asks the update service for updates
 * starting from the week after the last in-sync week. The complete path runs only if the user
 * agrees: it refreshes the dataset subscriptions, then downloads and extracts the NtM plugin
 * dataset. Whichever path runs, the resulting file goes to the NtM import manager, and the shared
 * catalog-update running marker stays set while the task works.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.CatalogManager;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.NTM;
using Chartplanner.NtmUpdateService;
using Chartplanner.Storage;
using Dalmefen.Shared.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Chartplanner.Services.NtmUpdateService
{
    public class GetOnlineNtmUpdate : IGetNtmUpdate
    {
        /// <summary>
        /// This is the source of the full-download question. A DontAskUser instance also makes Get
        /// skip the blocking progress window.
        /// </summary>
        private readonly IAskUser _askUser;

        /// <summary>
        /// UpdateDone is raised after a successful run. NotUpdated is raised with a fixed text on
        /// any exception. Both are raised from inside the task delegate.
        /// </summary>
        public event EventHandler UpdateDone;
        public event EventHandler<string> NotUpdated;

        public GetOnlineNtmUpdate(IAskUser askUser)
        {
            _askUser = askUser;
        }

        /// <summary>
        /// Starts the task, then blocks on a single-task window until the task ends, unless
        /// questions are suppressed. The task handle is returned in both cases.
        /// </summary>
        public ITaskInfo Get()
        {
            var task = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask("Update NTM", false, (cancellationToken, pauseToken, progressReader) =>
            {
                try
                {                    
                    // The marker is set before the work and cleared on both success and failure.
                    // While it is set, AskForUpdateMethod in NtmUpdateManager refuses to start
                    // another update.
                    CatalogUpdateFactory.UpdateIsRunningMarker = true;
                    ExecuteTask(cancellationToken, pauseToken, progressReader);
                    CatalogUpdateFactory.UpdateIsRunningMarker = false;
                    UpdateDone?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    new Manager.Logmanager.LoggingFactory().Controller.CpLogger.Log(exception);
                    CatalogUpdateFactory.UpdateIsRunningMarker = false;
                    NotUpdated?.Invoke(this, "An error occurred");
                    // The exception is rethrown after logging and raising NotUpdated, so the
                    // background task itself still ends as failed.
                    throw;
                }                
            });

            if (!(_askUser is DontAskUser))
            {
                new BackgroundTaskManagerFactory().GetSingleTaskWindow().ShowUntilTaskEnded(task);
            }

            return task;
        }

        public void ExecuteTask(CancellationToken cancellationToken, PauseToken pauseToken, IProgressReader progressReader)
        {
            var mostRecentInSyncNtmWeek = new NtmFactory()
                                              .Repository
                                              .AvailableNtmWeeks
                                              .GetLastAvailableNtmYearWeekFromDiskInSync();

            var numberOfWeeksBehind =
                new NtmUpdateServiceFactory()
                    .GetCacluateNtmBehind.NumberOfWeeksBehind(
                        mostRecentInSyncNtmWeek, DateTime.Now);
            // A lag at or below the configured maximum uses the incremental path without asking. A
            // larger lag asks the user, and any answer other than Yes ends the run without
            // importing anything.
            if (numberOfWeeksBehind <= Defines.MaximumNumberOfNtmWeeksToSyncViaOnline)
            {
                string fullNtmFilename = DownloadUpdate(progressReader, mostRecentInSyncNtmWeek);

                new NtmUpdateServiceFactory().NtmImportUpdateManager(progressReader).Import(fullNtmFilename);
            }
            else
            {
                DialogResultEnum askUserResult = _askUser.Question("Download full update", "The NtM updates in Chartplanner are too far behind for a regular update. Do you wish to download the full NtM update?", false, false);
                if (askUserResult == DialogResultEnum.Yes)
                {
                    var ntmImportFilename = DownloadCompleteDataset(pauseToken, progressReader, cancellationToken);

                    new NtmUpdateServiceFactory().NtmImportUpdateManager(progressReader).Import(ntmImportFilename);    
                }
            }            
        }

        /// <summary>
        /// Returns a fresh temp path with a .ntm extension. On Failure, the progress text gets the
        /// service message plus ship, requested year/week, request type, last catalog update,
        /// catalog type and result, and then the method throws. On UpdateTooLarge, the file is
        /// downloaded from the returned URL and length into that path. Any other result returns the
        /// path without writing to it here.
        /// </summary>
        private string DownloadUpdate(IProgressReader progressReader, int mostRecentInSyncNtmWeek)
        {
            var targetFilename = new TempPathFactory().TempPathController.GetTempFileName() + ".ntm";
            
            var request = CreateRequest(progressReader, mostRecentInSyncNtmWeek); 

            var response = new NtmUpdateServiceFactory().NtmUpdateService.GetNtmUpdateV1(request);

            if (response.ResponseResult == ProcessNtmUpdateResult.Failure)
            {
                if (progressReader != null)
                {
                    progressReader.SetMessage(string.Format("{0}. Details: ship={1}, week-requested={2}/{3}, request-type={4}, last-update={5}, catalog-type={6}, result={7}", response.ResultMessage, LicenseFactory.Manager.CurrentLicense.ShipName, request.RequestYear, request.RequestWeek, request.NtmRequestType, request.ChartplannerDbUpdatedUntil, request.ChartplannerCatalogType, response.ResponseResult));
                }

                throw new Exception(response.ResultMessage);
            }
            else if (response.ResponseResult == ProcessNtmUpdateResult.UpdateTooLarge)
            {
                new DownloadHandlerV2Factory().DownloadHandler.Download(response.DownloadUrl, response.Length, targetFilename, progressReader);
            }

            return targetFilename;
        }

        /// <summary>
        /// After the base set is downloaded, progress is set to 50. The extracted directory is
        /// combined with the fixed name ntmplugin.ntm, and that path is what ExecuteTask imports.
        /// </summary>
        private string DownloadCompleteDataset(PauseToken pauseToken, IProgressReader progressReader, CancellationToken cancellationToken)
        {
            DownloadNtmBaseSet(cancellationToken, pauseToken, progressReader);
            
            progressReader.SetMessage("Processing update");
            progressReader.SetPercentageCompleted(50);
            var datasetExtractor = new DatasetManagerFactory(GlobalSettingsManager.GetSetting<string>(s => s.DatemadirectWcfRestService)).Controllers.DatasetExtractorController;
            var datasetDirectory = datasetExtractor.Extract("NtmPluginDataset");

            return System.IO.Path.Combine(datasetDirectory, "ntmplugin.ntm");
        }

        /// <summary>
        /// Has side effects before it builds the request: it saves system information for the ship
        /// and runs the outfit synchronization, which can throw and abort the update. Progress is
        /// reported as 25 and then 50 along the way.
        /// </summary>
        private NtmUpdateRequestV1 CreateRequest(IProgressReader progressReader, int mostRecentInSyncNtmWeek)
        {
            if (progressReader != null)
            {
                progressReader.SetMessage("Synchronize outfits");
            }
            var systemInformationController = SystemInformationFactory.Controllers;
            systemInformationController.SaveSystemInformation.Save(LicenseFactory.Manager.CurrentLicense.ShipId);
            if (progressReader != null)
            {
                progressReader.SetPercentageCompleted(25);
            }
            new NtmUpdateServiceFactory().ExecuteSynchronize.Execute();
            if (progressReader != null)
            {
                progressReader.SetPercentageCompleted(50);                
            }
            if (progressReader != null)
            {
                progressReader.SetMessage("Request update");
            }

            // The update is requested starting from the week after the most recent in-sync week.
            var updateWeek = new Dalmefen.Shared.Net.DateTimeHelpers.YearWeek(mostRecentInSyncNtmWeek).Add(1);

            var assemblyName = ApplicationInformation.AssemblyName;
            // The catalog type sent is picked from the local ENC catalog type flag, and the last
            // catalog update time tells the service how far the local database already goes.
            return new NtmUpdateRequestV1
                       {
                           Application =
                               new ApplicationInfo
                                   {
                                       Version =
                                           assemblyName
                                           .Version,
                                       Name = assemblyName.Name
                                   },
                           ShipId = LicenseFactory.Manager.CurrentLicense.ShipId, 
                           ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey, 
                           MacAddress =
                               systemInformationController.GetMacAddress.Get(), 
                           RequestWeek = updateWeek.Week, 
                           RequestYear = updateWeek.Year, 
                           MaximumPackageSize =
                               1L, 
                           NtmRequestType =
                               NtmRequestType.FromDate, 
                           ChartplannerDbUpdatedUntil =
                               ApplicationInformation.LastCatalogUpdate,
                           ChartplannerCatalogType =
                               (new Manager.CatalogUpdateManager.Repository.EncCatalogTypeFactory().EncCatalogType.IsAvcs) ? ChartplannerCatalogVersion.Avcs : ChartplannerCatalogVersion.Primar
                       };
        }

        /// <summary>
        /// Refreshes the ship's subscription list, then downloads the NtmPluginDataset set. If the
        /// ship is not subscribed, the user is only informed, and the download call below still
        /// runs afterwards.
        /// </summary>
        private void DownloadNtmBaseSet(CancellationToken cancellationToken, PauseToken pauseToken, IProgressReader progressReader)
        {
            const string ntmPluginDataset = "NtmPluginDataset";
            var url = GlobalSettingsManager.GetSetting<string>(g => g.DatemadirectWcfRestService);
            var datasetDownloader = new DatasetManagerFactory(progressReader, url, cancellationToken, pauseToken).Controllers.DatasetDownloader;
            var shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
            datasetDownloader.DownloadDataSubscriptionsList(shipId);
            IEnumerable<string> subscribedDatasetNames = datasetDownloader.GetSubscribedDatasetNames(shipId);
            if (!subscribedDatasetNames.Contains(ntmPluginDataset))
            {
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                           {
                               Title = "Unable to download",
                               Message = "Unable to download the dataset, please contact support at support@ntm-service.example for support regarding this issue."
                           });
            }

            var ntmPluginDatasets = new[] { ntmPluginDataset };
            datasetDownloader.UpdateDataSets(
                shipId,
                WebRetryMode.AutoRetryPeriodThenAskUser,
                ntmPluginDatasets);
        }
    }
}
