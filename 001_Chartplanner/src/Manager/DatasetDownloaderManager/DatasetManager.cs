/*
 * Installs one named dataset as a background task. The task reads the ship id from the current
 * license and the service base URL from settings, then builds a DatasetManagerFactory bound to the
 * task's cancellation token, pause token and progress reader. The dataset is updated through a
 * DatasetDownloader first and installed afterwards. Success raises InstallationDone; a handled
 * failure raises InstallationNotDone with a short title, and the exception is rethrown so the
 * background task also ends in failure.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Manager.DatasetDownloaderManager.Controller;
using Chartplanner.Manager.DatasetDownloaderManager.Function;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.License;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    class DatasetManager
    {
        private readonly IAskUser _askUser;
        private readonly IInformUser _informUser;

        public DatasetManager(IAskUser askUser, IInformUser informUser)
        {
            _askUser = askUser;
            _informUser = informUser;
        }

        public event EventHandler InstallationDone;
        public event EventHandler<string> InstallationNotDone;

        /// <summary>
        /// Returns the task handle from StartTask right away; the real work runs in the private
        /// overload inside the delegate, so callers learn the outcome from the events, not from
        /// this return value.
        /// </summary>
        public ITaskInfo InstallDataset(string datasetName, string taskDisplayName, string contractDisplayName)
        {
            return new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask(taskDisplayName, false,
                delegate (System.Threading.CancellationToken cancellationToken, PauseToken pauseToken,
                    IProgressReader progressReader)
                {
                    InstallDataset(cancellationToken, pauseToken, progressReader, datasetName, contractDisplayName);
                });
        }

        private void InstallDataset(System.Threading.CancellationToken cancellationToken, PauseToken pauseToken, IProgressReader progressReader, string datasetName, string contractDisplayName)
        {
            try
            {
                int shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
                string baseUrl =
                    GlobalSettingsManager.GetSetting<string>(s => s.DatemadirectWcfRestService);
                DatasetManagerFactory factory = new DatasetManagerFactory(progressReader, baseUrl,
                    cancellationToken, pauseToken);
                DatasetDownloader downloader =
                    new DatasetDownloader(new DownloadDatasetUpdates(_askUser, factory), factory);
                // The update must finish before Install on the next line, which uses the same
                // factory and so the same tokens and progress reader.
                downloader.UpdateDataSets(shipId,
                    WebRetryMode.AutoRetryPeriodThenAskUser,
                    new[] {datasetName});
                factory.Controllers.DatasetInstaller.Install(datasetName, true);
            }
            catch (DownloadLargeDatasetsNotAllowedException)
            {
                // The title is also passed to InstallationNotDone, so listeners get the same text
                // the dialog shows.
                var title = "Online updating not activated";
                var request = new InformUserRequest
                {
                    Title = title,
                    Message = "Downloading large datasets is not allowed for your vessel." + Environment.NewLine +
                              "Contact digital@vendor.example if you require this service."
                };
                _informUser.Inform(request, null);
                InstallationNotDone?.Invoke(this, title);
                throw;
            }
            catch (NotSubscribedToDatasetException)
            {
                var title = "This ship is not subscribed to the " + contractDisplayName + " dataset";
                var request = new InformUserRequest
                {
                    Title = title,
                    Message =
                        "Please contact digital@vendor.example to order an " + contractDisplayName + " contract."
                };
                _informUser.Inform(request, null);
                InstallationNotDone?.Invoke(this, title);
                throw;
            }
            catch (Exception e) when (e.Message.Contains("The operation was canceled by the user"))
            {
                InstallationNotDone?.Invoke(this, "Cancelled by user");
                throw;
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                var title = "The " + contractDisplayName + " dataset could not be installed";
                var request = new InformUserRequest
                {
                    Title = title,
                    Message = e.Message
                };
                _informUser.Inform(request, null);
                InstallationNotDone?.Invoke(this, title);
                throw;
            }
            // Reached only when no exception escaped; the progress text is cleared before success
            // is announced.
            progressReader.SetMessage(string.Empty);
            InstallationDone?.Invoke(this, EventArgs.Empty);
        }
    }
}
