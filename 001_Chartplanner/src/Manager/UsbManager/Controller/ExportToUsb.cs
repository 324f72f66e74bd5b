/*
 * Exports a dataset to a USB drive and then writes its permits into a Permits folder on that
 * drive. The dataset copy is done by the dataset downloader built with the given progress,
 * cancellation and pause tokens; permits are first refreshed from the service, and when that fails
 * the user is warned and the stored permits are used.
 */
using System;
using System.Threading;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.FileManager.PermitFileManager.PermitFileFactory;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.PermitServiceReference;
using Chartplanner.Services.PermitsService;
using System.IO;

namespace Chartplanner.Manager.UsbManager.Controller
{
    class ExportToUsb : IExportToUsb
    {
        public void ExportToUsbStick(string dataset, char driveLetter, int encOnlineId, IProgressReader progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            // The service base address comes from global settings.
            var baseUrl = GlobalSettingsManager.GetSetting(s => s.DatemadirectWcfRestService);
            var datasetFactory = new DatasetManagerFactory(progress, baseUrl, cancellationToken, pauseToken);
            datasetFactory.Controllers.DatasetDownloader.ExportToUsbStick(dataset, driveLetter, encOnlineId);
            
            // Permits are written only after the dataset export returns; an exception from the
            // export skips them.
            AddPermits(dataset, driveLetter, encOnlineId, progress);
        }

        void AddPermits(string dataset, char driveLetter, int encOnlineId, IProgressReader progress)
        {
            // Any exception that reaches here from the permit download is logged and shown as a
            // warning instead of stopping the export.
            try
            {
                DownloadPermitsForDataset(encOnlineId, progress);
            }
            catch (Exception ex)
            {
                new LoggingFactory().Controller.CpLogger.Log($"Exporting the most recently downloaded permits because of exception during permit download (exception={ex.ExceptionMessagesToString()})");
                new UserInteractionFactory()
                    .InformUser.Inform(new InformUserRequest
                    {
                        Title = "Warning: possibly outdated permits",
                        Message = "We cannot download the permits right now. The USB export will continue using the most recently downloaded permits"
                    });
            }

            // The Permits folder is deleted with its contents and recreated, so it holds only the
            // permits extracted now.
            var permitsTargetPath = $"{driveLetter}:\\Permits";
            if (Directory.Exists(permitsTargetPath))
            {
                Directory.Delete(permitsTargetPath, true);
            }
            Directory.CreateDirectory(permitsTargetPath);
            new PermitFileFactory().ExtractPermitToUsb.Extract(encOnlineId, dataset, permitsTargetPath);            
        }

        void DownloadPermitsForDataset(int encOnlineId, IProgressReader progress)
        {
            progress.SetMessage("Downloading permits");
            // DoWithRetries runs the download in the AskEveryRetry mode, with a description naming
            // the vessel id.
            var downloader = new DownloadRetryHelper();
            downloader.DoWithRetries(
                () =>
                {
                    TryDownloadPermitsForDataset(encOnlineId);
                },
                WebRetryMode.AskEveryRetry,
                $"Downloading permits for vessel {encOnlineId}");
        }

        static void TryDownloadPermitsForDataset(int encOnlineId)
        {
            // The permit type follows from the current subscription type, and the storage file
            // name from that type and the vessel id.
            var permitType = EncFactory.EncMonitor.SubscriptionType.AssociatedPermitType();
            var permitPath = new PermitFileFactory().GetPermitStorage.GetFullFileName(permitType, encOnlineId);
            new PermitFactory().PermitsManager.DownloadAndInstallPermits(permitPath, permitType);
        }
    }
}
