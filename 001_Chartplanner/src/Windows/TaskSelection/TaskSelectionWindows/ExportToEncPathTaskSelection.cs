/*
 * Lets the user export a downloaded ENC-relevant dataset (ENCDVD, AVCSDVD or AVCSAIOCD) to the
 * configured ENC export path as a background task. The constructor decides which buttons appear
 * from the datasets that have finished downloading and whether an export path is set, and turns on
 * the error line when none is ready. A button press checks the path and directory, asks for
 * confirmation, starts the background task and raises ExportingHasStartedEvent. The running task
 * is kept in Task and watched until its status becomes Ready.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Chartplanner.BackgroundTasks;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.EncDatasetExportManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Windows.TaskSelection;

namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    internal class ExportToEncPathTaskSelection : BaseTaskSelection
    {
        private readonly bool _shouldShowExportAioToEncPath;
        private readonly bool _shouldShowExportAvcsToEncPath;
        private readonly bool _shouldShowExportEncToEncPath;
        private ITaskInfo _task;

        public event EventHandler ExportingHasStartedEvent;

        public ExportToEncPathTaskSelection()
        {
            var datasetManager = new DatasetManagerFactory(GlobalSettingsManager.GetSetting(s => s.DatemadirectWcfRestService));
            string[] subsribedToDatasets = EncFactory.EncMonitor.DataSetsRelevantForEnc;
            // Keeps only completed downloads that are also relevant for ENC; for example,
            // completed ENCDVD and OTHER with relevant ENCDVD and AVCSDVD leaves just ENCDVD, so
            // only the first export button shows.
            List<string> downloadedDatasets = datasetManager.Controllers.DatasetDownloader.GetCompletedDatasetNames().Where(p => subsribedToDatasets.Contains(p)).ToList();            
            ShowError = !downloadedDatasets.Any();
            _shouldShowExportEncToEncPath = downloadedDatasets.Contains("ENCDVD") && GlobalSettingsManager.IsSetEncExportPath;
            _shouldShowExportAvcsToEncPath = downloadedDatasets.Contains("AVCSDVD") && GlobalSettingsManager.IsSetEncExportPath;
            _shouldShowExportAioToEncPath = downloadedDatasets.Contains("AVCSAIOCD") && GlobalSettingsManager.IsSetEncExportPath;
        }
        protected override string Title => "Export to ENC path";
        protected override string Text => "Please select the export";
        protected override string IconName => "SaveIcon";
        protected override string ErrorMessage => "There is no data ready to export";
        /// <summary>
        /// Set only in the constructor, before ShowDialog reads it into the data context.
        /// </summary>
        protected override bool ShowError { get; }

        /// <summary>
        /// Enables or disables all export buttons alike; which buttons are visible is decided per
        /// dataset in the constructor.
        /// </summary>
        private bool CanExecute => LicenseFactory.Manager.IsLicensed && GlobalSettingsManager.IsSetEncExportPath;

        /// <summary>
        /// Holds the running export task; setting the same task does nothing, the change handler
        /// moves from the old task to the new one, and replacing a task whose status is not an end
        /// status throws.
        /// </summary>
        public ITaskInfo Task
        {
            get => _task;
            private set
            {
                if (_task == value)
                {
                    return;
                }

                if (_task != null)
                {
                    _task.PropertyChanged -= TaskInfoPropertyChanged;
                }

                if (_task != null && !_task.Status.IsAnEndStatus())
                {
                    throw new Exception("internal error; previous task did not end yet");
                }

                _task = value;

                if (_task != null)
                {
                    _task.PropertyChanged += TaskInfoPropertyChanged;
                }
            }
        }

        protected override ICollection<TaskButtonDataContext> GetButtons(Window window)
        {
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext("Export ENC", "FileExportIcon", "Export ENC", () => Export("ENCDVD"), CanExecute, _shouldShowExportEncToEncPath),
                new TaskButtonDataContext("Export ENC", "FileExportIcon", "Export ENC", () => Export("AVCSDVD"), CanExecute, _shouldShowExportAvcsToEncPath),
                new TaskButtonDataContext("Export AIO", "FileExportIcon", "Export AIO", () => Export("AVCSAIOCD"), CanExecute, _shouldShowExportAioToEncPath)
            };
        }

        /// <summary>
        /// Any exception from the checks or from starting the task is shown to the user instead of
        /// escaping the button command.
        /// </summary>
        private void Export(string dataset)
        {
            try
            {
                var drivePath = GlobalSettingsManager.GetSetting(s => s.EncExportPath);
                ExportToEncPath(drivePath, dataset);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
        }

        private void ExportToEncPath(string drivePath, string dataset)
        {

            if (string.IsNullOrEmpty(drivePath))
            {
                throw new Exception("Unexpected, parameter drivePath is not set.");
            }

            // The directory check reads the setting again rather than using drivePath, which
            // Export took from the same setting.
            string exportPath = GlobalSettingsManager.GetSetting(s => s.EncExportPath);

            if (!Directory.Exists(exportPath))
            {
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                {
                    Title = "ENC export directory not found",
                    Message = $"Please create the ENC export directory {exportPath} or adapt the setting EncExportPath."
                }, null);
                return;
            }

            var question = "Please note: make sure the ECDIS is not using the file share while Chartplanner is writing the new data!" + Environment.NewLine +
                           "Continue?";

            // Any answer other than Yes cancels without starting a task.
            if (new UserInteractionFactory().AskUser.Question("Export charts", question, false, false) != DialogResultEnum.Yes)
            {
                return;
            }

            // The task label is drivePath followed by a colon and backslash; the lambda forwards
            // the task's tokens and progress reader to the static worker.
            Task = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask("Exporting to " + drivePath + ":\\", false, (cancellationToken, pauseToken, progress) =>
                   ExportToEncPath(drivePath, dataset, pauseToken, progress, cancellationToken));

            // Raised once the task has been started, not when it finishes.
            ExportingHasStartedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs inside the background task: exports the dataset, then adds its permits, both for
        /// the current licence's ship id and both given the cancel and pause tokens, then reports
        /// 100 percent with a completion message.
        /// </summary>
        private static void ExportToEncPath(string drivePath, string dataset, PauseToken pauseToken, IProgressReader progress, CancellationToken cancellationToken)
        {
            IExportDatasetToEncPath actionController = new EncExportDatasetManagerFactory().ExportdatasetToEncPath;
            actionController.ExportDatasetToEncDataPath(dataset, drivePath, LicenseFactory.Manager.CurrentLicense.ShipId, progress, cancellationToken, pauseToken);
            actionController.AddPermitsToEncDataPath(dataset, drivePath, LicenseFactory.Manager.CurrentLicense.ShipId, progress, cancellationToken, pauseToken);            
            progress.SetMessage("Export " + dataset + " to " + drivePath + " completed");
            progress.SetPercentageCompleted(100);
        }

        private void TaskInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clears Task once the watched task reports Ready, which also removes this handler
            // from it.
            if (e.PropertyName == nameof(ITaskInfo.Status) && Task != null && Task.Status == BackgroundTaskStatus.Ready)
            {
                Task = null;
            }
        }
    }
}
