/*
 * Offers export of downloaded datasets to USB sticks found by volume label, plus a button to
 * format a stick. The constructor intersects completed dataset downloads with the sets the ENC
 * monitor marks as relevant. That result decides which export buttons are shown and whether the
 * no-data error appears. An export click finds the stick, starts a background task that writes the
 * dataset, stores the task in Task and raises ExportingHasStartedEvent. Task holds one export at a
 * time: it follows the task's Status, clears itself at Ready, and refuses a new task while the
 * current one has not reached an end status.
 */
namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using BackgroundTasks;
    using License;
    using Manager.DatasetDownloaderManager;
    using Manager.Settings;
    using Manager.UsbManager.Model;
    using Windows.ENC4SAT;

    internal class UsbManagementTaskSelection : BaseTaskSelection
    {
        /// <summary>
        /// Current export task; changed only through the Task setter, so its PropertyChanged
        /// subscription moves with it.
        /// </summary>
        private ITaskInfo _task;
        private readonly bool _shouldShowAio;
        private readonly bool _shouldShowAvcs;
        private readonly bool _shouldShowEnc;
        private readonly EncSubscriptionType _subscriptionType;

        public UsbManagementTaskSelection(EncSubscriptionType subscriptionType)
        {
            _subscriptionType = subscriptionType;
            var datasetManagerFactory =
                new DatasetManagerFactory(
                    GlobalSettingsManager.GetSetting(s => s.DatemadirectWcfRestService));
            var subsribedToDatasets = EncFactory.EncMonitor.DataSetsRelevantForEnc;
            // Only downloads that are also relevant count, e.g. completed {"ENCDVD", "AVCSAIOCD"}
            // with relevant {"ENCDVD"} leaves only "ENCDVD".
            var completedDatasets = datasetManagerFactory.Controllers.DatasetDownloader.GetCompletedDatasetNames()
                .Where(p => subsribedToDatasets.Contains(p)).ToList();
            // With no qualifying dataset the error message is shown; with at least one, the three
            // flags below decide which export buttons are visible.
            ShowError = !completedDatasets.Any();
            _shouldShowEnc = completedDatasets.Contains("ENCDVD");
            _shouldShowAvcs = completedDatasets.Contains("AVCSDVD");
            _shouldShowAio = completedDatasets.Contains("AVCSAIOCD");
        }

        /// <summary>
        /// Raised only after a background export has started and been accepted by the Task setter;
        /// not raised when no stick is found or an exception occurs.
        /// </summary>
        public event EventHandler ExportingHasStartedEvent;

        protected override string Title => "USB-Management";

        protected override string Text =>
            "Do you wish to export the downloaded data to one of the following devices?";

        protected override string IconName => "UsbIcon";
        protected override string ErrorMessage => "There is no data ready to export";

        protected override bool ShowError { get; }

        public ITaskInfo Task
        {
            get => _task;
            private set
            {
                // Assigning the same instance again does nothing, so the handler is never attached
                // twice.
                if (!ReferenceEquals(_task, value))
                {
                    if (_task != null)
                    {
                        _task.PropertyChanged -= TaskInfoPropertyChanged;
                    }

                    // Replacing a task that has not reached an end status throws; from an export
                    // click, this surfaces through ExportDataToUsb as an error dialog.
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
        }

        protected override ICollection<TaskButtonDataContext> GetButtons(System.Windows.Window window)
        {
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext($"Export ENC {GetEncUsbDrive()?.Name}", "UsbIcon", "Export ENC to USB",
                    () =>
                    {
                        ExportDataToUsb(GetEncUsbDrive(), "ENCDVD");
                    }, LicenseFactory.Manager.IsLicensed, _shouldShowEnc),
                new TaskButtonDataContext($"Export AVCS {GetEncUsbDrive()?.Name}", "UsbIcon", "Export AVCS to USB",
                    () =>
                    {
                        ExportDataToUsb(GetEncUsbDrive(), "AVCSDVD");
                    }, LicenseFactory.Manager.IsLicensed, _shouldShowAvcs),
                new TaskButtonDataContext($"Export AIO {GetAioUsbDrive()?.Name}", "UsbIcon", "Export AIO to USB",
                    () =>
                    {
                        ExportDataToUsb(GetAioUsbDrive(), "AVCSAIOCD");
                    }, LicenseFactory.Manager.IsLicensed, _shouldShowAio),
                new TaskButtonDataContext("Format USB drive", "WarningIcon", "Format USB drive",
                    () =>
                    {
                        ShowFormatUsbWindow();
                    }, true, true)
            };
        }

        private UsbDriveInfo GetEncUsbDrive()
        {
            // If several sticks carry this label, the first one the finder returns is used; if
            // none does, the result is null, which ExportToUsb reports to the user.
            return new Manager.UsbManager.UsbMangerFactory().StickFinder.GetUsbDrives()
                .Where(s => s.VolumeLabel == "M01X01").FirstOrDefault();
        }

        private UsbDriveInfo GetAioUsbDrive()
        {
            return new Manager.UsbManager.UsbMangerFactory().StickFinder.GetUsbDrives()
                .Where(s => s.VolumeLabel == "V01X01").FirstOrDefault();
        }

        /// <summary>
        /// Any exception from starting the export, including the Task setter's refusal, is shown as
        /// an error dialog rather than reaching the button.
        /// </summary>
        private void ExportDataToUsb(UsbDriveInfo usbDrive, string datasetName)
        {
            try
            {
                this.ExportToUsb(usbDrive, datasetName);
            }
            catch (Exception ex)
            {
                new Manager.UserInteractionFactory().Error.Show(ex);
            }
        }

        private void ExportToUsb(UsbDriveInfo driveInfo, string dataset)
        {
            // No matching stick: the user is told which label to use, and no task starts.
            if (driveInfo == null)
            {
                new Manager.UserInteractionFactory().InformUser.Inform(
                    new Manager.UserInteraction.InformUserRequest
                    {
                        Title = "No matching USB stick found",
                        Message =
                            $"Please insert USB stick with volumename {this.GetUsbDriveName(dataset)}, or format a new USB drive."
                    });
                return;
            }

            if (string.IsNullOrEmpty(driveInfo.Name))
            {
                throw new Exception("Unable to get the drive letter of the selected USB drive.");
            }

            // Only the first character of the drive name is kept, e.g. a name of E:\ gives 'E',
            // used both in the task title and in the export call.
            var driveLetter = driveInfo.Name[0];

            var backgroundTaskManager = new BackgroundTaskManagerFactory().BackgroundTaskManager;
            // The lambda passes the background task's cancellation, pause and progress objects to
            // DoExport, together with the dataset and drive letter.
            Task = backgroundTaskManager.StartTask(string.Format("Exporting to {0}:\\", driveLetter), false,
                (cancellationToken, pauseToken, progressReader) =>
                    DoExport(cancellationToken, pauseToken, progressReader, dataset, driveLetter));

            ExportingHasStartedEvent?.Invoke(this, EventArgs.Empty);
        }

        private static void DoExport(System.Threading.CancellationToken cancellationToken,
            PauseToken pauseToken, IProgressReader progressReader, string dataset,
            char driveLetter)
        {
            try
            {
                // The ship id is read from the current license when the background work runs, not
                // when the button is clicked.
                var shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
                new Manager.UsbManager.UsbMangerFactory().ExportToUsbStick.ExportToUsbStick(dataset,
                    driveLetter, shipId, progressReader, cancellationToken, pauseToken);

                // Completion is reported only when ExportToUsbStick returns without throwing.
                progressReader.SetMessage($"Export {dataset} to {driveLetter} completed");
                progressReader.SetPercentageCompleted(100);
            }
            catch (Exception e) when (e.Message.Contains("Illegal characters in path"))
            {
                // Only exceptions whose message contains the illegal-path text are handled here,
                // by marking progress as aborted and informing the user; any other exception
                // leaves DoExport.
                progressReader.SetMessage("Export aborted");
                new Manager.UserInteractionFactory().InformUser.Inform(
                    new Manager.UserInteraction.InformUserRequest
                    {
                        Title = "Export aborted",
                        Message =
                            "USB drive contains a file or directory path with illegal characters." +
                            Environment.NewLine +
                            "Consider reformatting the USB drive or using another USB drive."
                    });
            }
        }

        /// <summary>
        /// Returns the label in quotes for the message text; the three dataset names used by the
        /// buttons are the only ones passed in, so the default branch is not reached from them.
        /// </summary>
        private string GetUsbDriveName(string datasetName)
        {
            switch (datasetName)
            {
                case "ENCDVD":
                case "AVCSDVD":
                    return "'M01X01'";
                case "AVCSAIOCD":
                    return "'V01X01'";
                default:
                    throw new Exception("Unknown dataset name provided.");
            }
        }

        private void TaskInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status")
            {
                // Reaching Ready clears Task through its setter, which detaches this handler from
                // the finished task.
                if ((Task != null) && (Task.Status == BackgroundTaskStatus.Ready))
                {
                    Task = null;
                }
            }
        }

        private void ShowFormatUsbWindow()
        {
            // Opened modally with the subscription type given to the constructor, the only place
            // that field is used.
            var window = new WindowUSBFormatOptions
            {
                Owner = System.Windows.Application.Current?.MainWindow,
                DataContext = new WindowUSBFormatOptionsDataContext(_subscriptionType)
            };

            window.ShowDialog();
        }
    }
}
