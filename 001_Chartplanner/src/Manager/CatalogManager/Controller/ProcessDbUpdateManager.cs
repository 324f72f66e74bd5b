/*
 * Runs a catalog update as a background task from one of three sources: a downloaded URL saved to
 * a temp .cpupdate file, the update web service, or a local file. Each path sets
 * CatalogUpdateFactory.UpdateIsRunningMarker while its task runs and hands the source to
 * ProcessChartplannerDbUpdate. The URL and file paths always show the task window. The service
 * path shows it only on request, returns the task info and reports its outcome through UpdateDone
 * and NotUpdated.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.License;
using Chartplanner.Manager.CatalogManager.Validators;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Storage;

namespace Chartplanner.Manager.CatalogManager.Controller
{
    public class ProcessDbUpdateManager
    {
        /// <summary>
        /// Raised only by the service path, from inside the background task after processing
        /// succeeds.
        /// </summary>
        public event EventHandler? UpdateDone;
        /// <summary>
        /// Carries a short reason: "Connection failure" when the ping fails, "Unexpected exception"
        /// for any other caught error.
        /// </summary>
        public event EventHandler<string>? NotUpdated;

        public void UpdateViaUrl(string url)
        {
            var taskInfo = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask(
                "Update Chartplanner catalog",
                false,
                (cancellationToken, pauseToken, progressReader) =>
                {
                    try
                    {
                        // The marker is set inside try and cleared in finally, so it drops back
                        // even when the download or processing throws.
                        CatalogUpdateFactory.UpdateIsRunningMarker = true;

                        var uri = new Uri(url);

                        byte[] catalogUpdateBytes;

                        using (var webClient = new OurWebClient())
                        {
                            catalogUpdateBytes = webClient.DownloadWithRetries(
                                uri,
                                WebRetryMode.AutoRetryPeriodThenAskUser,
                                "Downloading the catalog update",
                                cancellationToken,
                                pauseToken,
                                progressReader);
                        }

                        // The .cpupdate extension is appended to the temp name, and the bytes go
                        // to disk because Process is called with a file path here.
                        var cpUpdateFile = new TempPathFactory().TempPathController.GetTempFileName() + ".cpupdate";

                        System.IO.File.WriteAllBytes(cpUpdateFile, catalogUpdateBytes);

                        progressReader.SetMessage("Done with download, processing...");

                        // This path passes ConfirmSwitchCatalogType, where the other two paths
                        // pass ConfirmSwitchOverToAnotherCatalogType.
                        var processCpUpdate
                            = new ProcessChartplannerDbUpdate(new ConfirmSwitchCatalogType(), progressReader);
                        processCpUpdate.Process(cpUpdateFile);
                    }
                    finally
                    {
                        CatalogUpdateFactory.UpdateIsRunningMarker = false;
                    }
                });

            new BackgroundTaskManagerFactory().GetSingleTaskWindow().ShowUntilTaskEnded(taskInfo);
        }

        public ITaskInfo UpdateViaWcfRequest(bool suppressUserInteraction)
        {
            var taskInfo = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask(
                "Update Chartplanner catalog", false, (cancellationToken, pauseToken, progress) =>
                {
                    try
                    {
                        CatalogUpdateFactory.UpdateIsRunningMarker = true;

                        DoUpdateViaInternet(progress);

                        // The marker is cleared before UpdateDone fires, so handlers already see
                        // no update running.
                        CatalogUpdateFactory.UpdateIsRunningMarker = false;

                        // An exception thrown by an UpdateDone handler also falls into the catch
                        // below, so NotUpdated can follow UpdateDone.
                        this.UpdateDone?.Invoke(this, EventArgs.Empty);
                    }
                    catch (Exception e) when (!e.Message.Contains("Cannot connect to the internet"))
                    {
                        new LoggingFactory().Controller.CpLogger.Log(e);
                        CatalogUpdateFactory.UpdateIsRunningMarker = false;

                        this.NotUpdated?.Invoke(this, "Unexpected exception");

                        throw;
                    }
                });

            // With suppressUserInteraction set, the method returns right after starting the task.
            // The caller then follows the task through the returned info or the events.
            if (!suppressUserInteraction)
            {
                new BackgroundTaskManagerFactory().GetSingleTaskWindow().ShowUntilTaskEnded(taskInfo);
            }

            return taskInfo;
        }

        private void DoUpdateViaInternet(IProgressReader progress)
        {
            var processCpUpdate = new ProcessChartplannerDbUpdate(
                new ConfirmSwitchOverToAnotherCatalogType(),
                progress);


            // The WCF client takes its endpoint from the configuration entry with this name, so
            // that entry must exist.
            var wcfClient = new ChartplannerUpdateService.ChartplannerUpdateServiceClient(
                "ChartplannerUpdateServiceHttpEndpoint");
            if (!CanConnectToCpUpdateClient(wcfClient))
            {
                var logMessage = "Connection failure";
                new LoggingFactory().Controller.CpLogger.Log(logMessage);

                // The caller's catch lets this failure pass, so the marker is cleared here.
                CatalogUpdateFactory.UpdateIsRunningMarker = false;
                this.NotUpdated?.Invoke(this, logMessage);

                // Keep this wording: the caller's exception filter matches on "Cannot connect to
                // the internet".
                throw new Exception("Cannot connect to the internet. Please check your connection");
            }

            processCpUpdate.Process(wcfClient);
        }

        private bool CanConnectToCpUpdateClient(ChartplannerUpdateService.ChartplannerUpdateServiceClient cpUpdateClient)
        {
            try
            {
                // A false reply and any exception from Ping both count as no connection.
                return cpUpdateClient.Ping();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void UpdateFromFileInBackgroundTask(string filename)
        {
            var taskInfo = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask(
                "Update Chartplanner catalog",
                false,
                (cancellationToken, pauseToken, progress) =>
                {
                    try
                    {
                        // Unlike the service path, failures here are neither logged nor reported
                        // through events; after finally they only propagate to the task.
                        CatalogUpdateFactory.UpdateIsRunningMarker = true;

                        var processCpUpdate = new ProcessChartplannerDbUpdate(
                            new ConfirmSwitchOverToAnotherCatalogType(),
                            progress);

                        processCpUpdate.Process(filename);

                    }
                    finally
                    {
                        CatalogUpdateFactory.UpdateIsRunningMarker = false;
                    }
                });

            new BackgroundTaskManagerFactory().GetSingleTaskWindow().ShowUntilTaskEnded(taskInfo);
        }
    }
}
