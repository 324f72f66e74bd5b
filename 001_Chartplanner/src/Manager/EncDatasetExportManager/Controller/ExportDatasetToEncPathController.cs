/*
 * Writes an ENC dataset and its permits into an export folder, using one subfolder per dataset.
 * ExportDatasetToEncDataPath fills that subfolder through the dataset downloader.
 * AddPermitsToEncDataPath first tries to refresh the vessel's permits with retries. If that fails,
 * it logs the error, warns the user and carries on. Either way, it then rebuilds the Permits
 * folder inside the dataset folder from the permit store.
 */
using System;
using System.IO;
using System.Threading;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager.EncDatasetExportManager.Controller
{
    internal class ExportDatasetToEncPathController : IExportDatasetToEncPath
    {
        public void ExportDatasetToEncDataPath(string dataset, string encExportPath, int encOnlineId, IProgressReader progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            var fullDatasetPath = Path.Combine(encExportPath, dataset);
                Directory.CreateDirectory(fullDatasetPath);

                // The downloader is set up with the DatemadirectWcfRestService setting and with
                // the caller's progress reader, cancellation token and pause token.
                var datasetManager = new DatasetManagerFactory(progress, GlobalSettingsManager.GetSetting(s => s.DatemadirectWcfRestService), cancellationToken, pauseToken);
                datasetManager.Controllers.DatasetDownloader.ExportToPath(dataset, fullDatasetPath, encOnlineId);
        }

        public void AddPermitsToEncDataPath(string dataset, string encExportPath, int encOnlineId,
            IProgressReader progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            var fullDatasetPath = Path.Combine(encExportPath, dataset);
            Directory.CreateDirectory(fullDatasetPath);

            AddPermits(dataset, fullDatasetPath, encOnlineId, progress);
        }

        /// <summary>
        /// Here encExportPath is already the dataset subfolder, so permits end up in
        /// &lt;export&gt;/&lt;dataset&gt;/Permits.
        /// </summary>
        private void AddPermits(string dataset, string encExportPath, int encOnlineId, IProgressReader progress)
        {
            // A failed download does not stop the export. Any exception, including one still
            // thrown after the retries, is logged and shown as a warning, and the extraction below
            // still runs.
            try
            {
                DownloadPermitsForDataset(encOnlineId, progress);
            }
            catch (Exception e)
            {
                new LoggingFactory().Controller.CpLogger.Log("Exporting the most recently downloaded permits because of exception during permit download (exception=" + e.ExceptionMessagesToString() + ")");

                IInformUser informUser = new UserInteractionFactory().InformUser;
                var informUserRequest = new InformUserRequest
                {
                    Title = "Warning: possibly outdated permits",
                    Message = "We cannot download the permits right now. The ENC export will continue using the most recently downloaded permits"
                };
                informUser.Inform(informUserRequest);
            }

            var permitsExportPath = encExportPath + "/" + "Permits";
                // Any earlier Permits folder is deleted with all its contents, so only the permits
                // extracted now remain.
                if (Directory.Exists(permitsExportPath))
                {
                    Directory.Delete(permitsExportPath, true);
                }
                Directory.CreateDirectory(permitsExportPath);

                var permitManager = new FileManager.PermitFileManager.PermitFileFactory.PermitFileFactory();
                permitManager.ExtractPermitToUsb.Extract(encOnlineId, dataset, permitsExportPath);
        }

        private void DownloadPermitsForDataset(int encOnlineId, IProgressReader progress)
        {
            progress.SetMessage("Downloading permits");
            // The retry helper runs the attempt in WebRetryMode.AskEveryRetry, with a label naming
            // the vessel id.
            new DownloadRetryHelper().DoWithRetries(() => TryDownloadPermitsForDataset(encOnlineId), WebRetryMode.AskEveryRetry, string.Format("Downloading permits for vessel {0}", encOnlineId));
        }

        private static void TryDownloadPermitsForDataset(int encOnlineId)
        {
            // The permit type follows the current subscription type. The download goes to the
            // storage path that PermitFileFactory gives for that type and vessel id.
            var permitType = EncFactory.EncMonitor.SubscriptionType.AssociatedPermitType();
            var destinationPath = new FileManager.PermitFileManager.PermitFileFactory.PermitFileFactory().GetPermitStorage.GetFullFileName(permitType, encOnlineId);

            var permitsService = new Services.PermitsService.PermitFactory();
            permitsService.PermitsManager.DownloadAndInstallPermits(destinationPath, permitType);
        }
    }
}
