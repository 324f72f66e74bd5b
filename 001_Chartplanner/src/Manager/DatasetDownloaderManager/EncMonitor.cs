/*
 * Tracks the ENC datasets the ship subscribes to and runs their automatic and manual downloads.
 * Reading DataSetsRelevantForEnc or SubscriptionType starts, on demand, a recurring background
 * check loop and a file watcher on the indexes directory. The loop refreshes the subscription list
 * and may start an automatic download. The watcher turns *.json changes into property-change
 * notifications and, for the ship's index list file, also tries an automatic download. Downloads,
 * imports and automatic updates all pass through DataChangingTask, which holds at most one
 * unfinished task, and health and summary values come from each dataset's last completed week.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Helper.Utils.Common;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager.Function;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.WpfUtils;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    class EncMonitor : ObservableBase, IEncMonitor
    {
        /// <summary>
        /// These locks are static, so they serialize across all EncMonitor instances even though
        /// the fields they guard belong to each instance.
        /// </summary>
        static readonly object _datasetCheckerLock = new object();
        static readonly object _fileWatcherCreationLock = new object();

        /// <summary>
        /// Handle of the check loop; EnsureInformationGathering replaces it only when it is null or
        /// in Error status.
        /// </summary>
        ITaskInfo _datasetChecker;

        /// <summary>
        /// Read once from settings in whole seconds when the instance is built; later changes to
        /// the setting do not reach this instance.
        /// </summary>
        TimeSpan _datasetCheckerWaitTime = new TimeSpan(0, 0,
            GlobalSettingsManager.GetSetting<int>(s => s.DatasetCheckerWaitTimeInSeconds));

        /// <summary>
        /// Only these names count as ENC datasets; subscribed names are filtered against this list.
        /// </summary>
        readonly string[] _encDatasetNames = {"AVCSDVD", "AVCSAIOCD", "ENCDVD"};
        readonly object _dataChangingTaskLock = new object();

        /// <summary>
        /// The single current data-changing task (download, import or automatic update); null means
        /// no task is held.
        /// </summary>
        ITaskInfo _dataChangingTask;

        FileSystemWatcher _fileWatcher;

        /*********************************************************************/

        DatasetManagerFactory _datasetManagerFactory
        {
            // Each read builds a new factory with no progress output, default tokens and the
            // current base URL setting; it serves queries and path lookups outside a task.
            get { return new DatasetManagerFactory(
                    GlobalSettingsManager.GetSetting<string>(s => s.DatemadirectWcfRestService)
                    );}
        }

        public event EventHandler<string> NotUpdated;
        public event EventHandler<EventArgs> UpdateDone;

        public EncMonitor()
        {
            // SubscriptionType depends on the license, so a license change raises a change
            // notification for it.
            LicenseFactory.Manager.LicenseChanged += LicenseFactory_OnCpLicenseUpdated;
        }

        private void LicenseFactory_OnCpLicenseUpdated()
        {
            RaisePropertyChanged(nameof(SubscriptionType));
        }


        public string[] DataSetsRelevantForEnc
        {
            get
            {
                // Reading this property is what starts background gathering. The result is
                // GetSubscribedDatasetNames for the current ship id, keeping only names in
                // _encDatasetNames, in the order returned.
                EnsureInformationGathering();
                int shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
                return _datasetManagerFactory.Controllers.DatasetDownloader.GetSubscribedDatasetNames(shipId)
                    .Where(p => _encDatasetNames.Contains(p)).ToArray();
            }
        }

        void EnsureInformationGathering()
        {
            // The check and restart happen under the lock, so concurrent readers start at most one
            // loop. A loop in Error is replaced; a loop in any other status is left as is.
            lock (_datasetCheckerLock)
            {
                if (_datasetChecker == null ||
                    _datasetChecker.Status == BackgroundTaskStatus.Error)
                {
                    _datasetChecker = new BackgroundTaskManagerFactory()
                        .BackgroundTaskManager.StartTask(
                            "ENC data check",
                            true,
                            DatasetCheckLoop
                        );
                }
            }
            lock (_fileWatcherCreationLock)
            {
                // InitializeFileWatcher returns early once a watcher exists, so the setup runs at
                // most once per instance.
                InitializeFileWatcher();
            }
        }

        /// <summary>
        /// Repeats until cancelled: each pass may refresh the subscription list and start an
        /// automatic download, then waits _datasetCheckerWaitTime while honouring cancellation and
        /// pause.
        /// </summary>
        void DatasetCheckLoop(CancellationToken cancellationToken, PauseToken pauseToken, IProgressReader progressReader)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                bool autoUpdateEncData = GlobalSettingsManager.GetSetting<bool>(s => s.AutoUpdateEncData);
                // Picks a display unit for the retry note, and each test is strictly greater than
                // 1. For example, 7200 s gives "2 hr", 5400 s gives "1.5 hr", 600 s gives "10 min"
                // and 60 s gives "60 sec".
                string waitTimeString = _datasetCheckerWaitTime.TotalHours > 1 ?
                    $"{_datasetCheckerWaitTime.TotalHours} hr" :
                    _datasetCheckerWaitTime.TotalMinutes > 1 ?
                    $"{_datasetCheckerWaitTime.TotalMinutes} min" : $"{_datasetCheckerWaitTime.TotalSeconds} sec";
                // Any exception other than the two caught below leaves the loop and ends the task;
                // EnsureInformationGathering starts a new loop only if that task's status is then
                // Error.
                try
                {
                    // No network work happens unless the ship is licensed, impersonation is off
                    // and auto-update is on; the loop still sleeps and repeats either way.
                    if (LicenseFactory.Manager.IsLicensed && !LicenseFactory.Manager.IsImpersonationActive && autoUpdateEncData)
                    {
                        progressReader.SetMessage("Checking");
                        string baseUrl = GlobalSettingsManager.GetSetting<string>(s => s.DatemadirectWcfRestService);
                        int shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
                        // autoUpdateEncData is already true inside this branch, so the note is
                        // always filled here.
                        string note = autoUpdateEncData ? "Note: if you do reply No, the download will be retried automatically in approximately " + waitTimeString + "." : string.Empty;
                        // Uses this loop's tokens and progress reader for the refresh;
                        // MaybeStartAutomaticDownloadEncData then applies its own checks before it
                        // starts anything.
                        new DatasetManagerFactory(progressReader, baseUrl, cancellationToken, pauseToken).Controllers.DatasetDownloader.DownloadDataSubscriptionsList(shipId, note);
                        MaybeStartAutomaticDownloadEncData();
                    }
                }
                catch (DownloadLargeDatasetsNotAllowedException)
                {
                    // The user is informed on every pass that hits this case, through a new
                    // UserInteractionFactory rather than an injected IInformUser.
                    progressReader.SetMessage("Cannot perform automatic download new week");
                    string note = autoUpdateEncData ? "Note: Chartplanner will retry automatically in approximately " + waitTimeString + "." : string.Empty;
                    var message = "Downloading large datasets is not allowed for your vessel." + Environment.NewLine +
                              "Contact digital@vendor.example if you require this service." + Environment.NewLine + note;
                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                    {
                        Title = "Cannot perform automatic download new week",
                        Message = message
                    }, null);
                }
                catch (RetryNotAllowedException)
                {
                    // We're already taking care of showing an AskUser dialog box if needed, and nothing else should happen below
                    // Therefore, don't let exceptions pass that are thrown because retries are not allowed
                }
                progressReader.SetMessage("Next check: " + (DateTime.Now + _datasetCheckerWaitTime).ToString("yyyy-MM-dd HH:mm"));
                // Wait with the token throws OperationCanceledException on cancellation, which
                // ends the loop. The explicit check covers a cancellation that arrives just as the
                // delay completes, and the pause wait blocks before the next pass.
                Task.Delay(_datasetCheckerWaitTime,cancellationToken).Wait(cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                pauseToken.WaitWhilePausedAsync().Wait(cancellationToken);
            }
        }

        void InitializeFileWatcher()
        {
            // Only the first call creates a watcher, which is then kept for the instance's
            // lifetime.
            if (_fileWatcher != null)
            {
                return;
            }
            string path = _datasetManagerFactory.Functions.GetPathTo.IndexesDirectory();
            // The directory must exist before FileSystemWatcher is constructed, because its
            // constructor throws for a missing path.
            Directory.CreateDirectory(path);
            _fileWatcher = new FileSystemWatcher(path, "*.json");
            _fileWatcher.Created += FileWatcher_Changed;
            _fileWatcher.Deleted += FileWatcher_Changed;
            _fileWatcher.Changed += FileWatcher_Changed;
            _fileWatcher.Error += FileWatcher_Error;
            _fileWatcher.IncludeSubdirectories = false;
            // These filters produce the Created, Deleted and Changed events subscribed above;
            // Renamed is not subscribed.
            _fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            _fileWatcher.EnableRaisingEvents = true;
        }

        private void FileWatcher_Error(object sender, ErrorEventArgs e)
        {
            // This runs on a watcher thread, where a throw would end the process: log it instead.
            new LoggingFactory().Controller.CpLogger.Log($"Error in {nameof(EncMonitor)} file watcher: {e.GetException()}");
        }

        /// <summary>
        /// Runs on a watcher thread for any *.json change. All four derived properties are
        /// announced as changed. Only a file named by formatting Defines.IndexListFileName with the
        /// current ship id may start an automatic download.
        /// </summary>
        void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            RaisePropertyChanged(nameof(SubscriptionType));
            RaisePropertyChanged(nameof(DataSetsRelevantForEnc));
            RaisePropertyChanged(nameof(DataSetsHealth));
            RaisePropertyChanged(nameof(DataSetsStatusSummary));
            int shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
            if (e.Name == string.Format(Defines.IndexListFileName, shipId))
            {
                MaybeStartAutomaticDownloadEncData();
            }
        }

        /// <summary>
        /// healthyness of ENC datasets
        /// </summary>
        public Helper.Net.Enums.HealthStatus DataSetsHealth
        {
            get
            {
                // Keeps the highest status value across the relevant datasets; with no relevant
                // datasets the loop never runs and None is returned.
                HealthStatus worstHealthStatus = HealthStatus.None;
                foreach (string datasetName in DataSetsRelevantForEnc)
                {
                    YearWeek lastCompletedWeek = _datasetManagerFactory.Controllers.DatasetDownloader.GetYearWeekOfCompletedDataset(datasetName);
                    HealthStatus healthStatus = CalculateHealthStatusFromAge(DateTime.UtcNow.Date, lastCompletedWeek);
                    if (healthStatus > worstHealthStatus) // NOTE: compare works on integer interpretation of enum
                    {
                        worstHealthStatus = healthStatus;
                    }

                }
                return worstHealthStatus;
            }
        }

        public string DataSetsStatusSummary
        {
            get
            {
                var builder = new StringBuilder();
                foreach (string datasetName in DataSetsRelevantForEnc)
                {
                    YearWeek lastCompletedWeek = _datasetManagerFactory.Controllers.DatasetDownloader.GetYearWeekOfCompletedDataset(datasetName);
                    // One line per dataset: a null week is shown as incomplete, otherwise the week
                    // from WeekSlashYear.
                    builder.AppendLine(lastCompletedWeek == null ? DatasetFriendlyName.Convert(datasetName) + " incomplete" : DatasetFriendlyName.Convert(datasetName) + " week " + lastCompletedWeek.WeekSlashYear);
                }
                // AppendLine leaves a trailing line break. TrimEnd with the newline character set
                // removes every trailing CR and LF, not just one newline sequence.
                return builder.ToString().TrimEnd(Environment.NewLine.ToCharArray());
            }
        }

        public EncSubscriptionType SubscriptionType
        {
            get
            {
                EnsureInformationGathering();
                int shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
                // ENCDVD takes precedence when both ENCDVD and AVCSDVD are subscribed; a
                // subscription to only AVCSAIOCD yields Unknown.
                var subscribedDatasetNames = _datasetManagerFactory.Controllers.DatasetDownloader.GetSubscribedDatasetNames(shipId).Where(p => _encDatasetNames.Contains(p));
                if (subscribedDatasetNames.Contains("ENCDVD"))
                {
                    return EncSubscriptionType.Enc;
                }
                if (subscribedDatasetNames.Contains("AVCSDVD"))
                {
                    return EncSubscriptionType.Avcs;
                }
                return EncSubscriptionType.Unknown;
            }
        }

        /// <summary>
        /// Maps the last completed week to a status: null gives Bad, a week not behind today's
        /// gives Healthy, and anything older is graded by the number of weeks behind and whether
        /// today is a weekend.
        /// </summary>
        static HealthStatus CalculateHealthStatusFromAge(DateTime today, YearWeek lastYearWeekInSync)
        {
            // Calculate health status from age
            if (lastYearWeekInSync == null)
            {
                return HealthStatus.Bad;
            }
            // Week boundaries come from YearWeek applied to the date passed in; both callers in
            // this class pass DateTime.UtcNow.Date.
            var currentYearWeek = new YearWeek(today);
            // same week
            if (lastYearWeekInSync >= currentYearWeek)
            {
                return HealthStatus.Healthy;
            }
            var isWeekend = today.DayOfWeek == DayOfWeek.Saturday || today.DayOfWeek == DayOfWeek.Sunday;
            // Traced with a last week of 10: today in week 11 on a weekday gives Healthy and on a
            // weekend gives Moderate; week 12 on a weekday gives Moderate and on a weekend gives
            // Bad; week 13 or later gives Bad.
            if (lastYearWeekInSync.Add(1) == currentYearWeek && !isWeekend)
            {
                return HealthStatus.Healthy;
            }
            if (!(lastYearWeekInSync.Add(1) == currentYearWeek && isWeekend))
            {
                if (!(lastYearWeekInSync.Add(2) == currentYearWeek && !isWeekend))
                {
                    if (!(lastYearWeekInSync.Add(2) == currentYearWeek && isWeekend))
                    {
                        return HealthStatus.Bad;
                    }
                    return HealthStatus.Bad;
                }
                return HealthStatus.Moderate;
            }
            return HealthStatus.Moderate;
        }


        public ITaskInfo DataChangingTask
        {
            get => _dataChangingTask;
            private set
            {
                // The setter is guarded by the per-instance lock. The PropertyChanged subscription
                // moves from the old task to the new one, and replacing a task that has not
                // reached an end status throws, so callers check IsAnEndStatus first.
                lock (_dataChangingTaskLock)
                {
                    if (_dataChangingTask != value)
                    {
                        if (_dataChangingTask != null)
                        {
                            _dataChangingTask.PropertyChanged -= TaskInfoPropertyChanged;
                        }

                        // Setting null is refused too while the old task is still running.
                        if (_dataChangingTask?.Status.IsAnEndStatus() == false)
                        {
                            throw new Exception(
                                $"internal error; previous task ({_dataChangingTask.Id}-{_dataChangingTask.Name}) did not end yet ({_dataChangingTask.Status})");
                        }

                        _dataChangingTask = value;
                        if (_dataChangingTask != null)
                        {
                            _dataChangingTask.PropertyChanged += TaskInfoPropertyChanged;
                        }

                        RaisePropertyChanged(nameof(DataChangingTask));
                    }
                }
            }
        }

        /// <summary>
        /// Every property change of the task is re-raised as a DataChangingTask change. A Ready
        /// status clears the slot; a task that ends in any other status stays set until it is
        /// replaced.
        /// </summary>
        void TaskInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(DataChangingTask));
            if (e.PropertyName=="Status" && DataChangingTask!=null && DataChangingTask.Status ==BackgroundTaskStatus.Ready)
            {
                // Task has finished successfully and it is not in use anymore. Now it can be set to null, indicating state "no task running", ready to host a new task.
                DataChangingTask = null;
            }
        }

        void MaybeStartAutomaticDownloadEncData()
        {
            // An automatic update needs the primary instance, a license without impersonation, an
            // enabled AvcsPrimarModule, auto-update on and no unfinished data-changing task;
            // failing any of these returns silently.
            if (!SingleInstanceCoordinator.Singleton.IsPrimaryInstance())
            {
                return;
            }

            if (!LicenseFactory.Manager.IsLicensed || LicenseFactory.Manager.IsImpersonationActive)
            {
                return;
            }

            if (!LicenseFactory.Manager.CurrentLicense.AvcsPrimarModule.IsModuleEnabled)
            {
                return;
            }

            if (!GlobalSettingsManager.GetSetting<bool>(s => s.AutoUpdateEncData))
            {
                return;
            }

            if (DataChangingTask != null && !DataChangingTask.Status.IsAnEndStatus())
            {
                return;
            }

            // The task name lists the relevant datasets when the task starts. The delegate reads
            // DataSetsRelevantForEnc again each time it uses it, so the list can differ if the
            // subscriptions change in the meantime.
            DataChangingTask = new BackgroundTaskManagerFactory()
                .BackgroundTaskManager.StartTask("Automatic download " + string.Join(", ", DataSetsRelevantForEnc),
                    false,
                    delegate (CancellationToken cancellationToken, PauseToken pauseToken, IProgressReader progressReader)
                    {
                        new LoggingFactory().Controller.CpLogger.Log(
                            "Starting AutomaticUpdateEncData for " + string.Join(", ", DataSetsRelevantForEnc));
                        string baseUrl = GlobalSettingsManager.GetSetting<string>(s => s.DatemadirectWcfRestService);
                        int shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
                        DatasetManagerFactory factory = new DatasetManagerFactory(progressReader, baseUrl,
                            cancellationToken, pauseToken);
                        string note = "Note: this download is part of the " + SubscriptionType.FriendlyName() +
                                      " 'Auto download new week' feature.";
                        // The order is fixed: the subscription list is refreshed, then datasets
                        // are updated, then permits are fetched, and ENCs are installed last.
                        // Nothing here is caught, so any failure ends the task before UpdateDone.
                        factory.Controllers.DatasetDownloader.DownloadDataSubscriptionsList(shipId, note);
                        factory.Controllers.DatasetDownloader.UpdateDataSets(shipId,
                            WebRetryMode.AutoRetryPeriodThenAskUser, DataSetsRelevantForEnc);
                        progressReader.SetMessage("Downloading permits");
                        // The permit type follows SubscriptionType, which is evaluated again here
                        // from the subscription list refreshed above.
                        var permitType = SubscriptionType.AssociatedPermitType();
                        var saveData = new FileManager.PermitFileManager.PermitFileFactory.PermitFileFactory().GetPermitStorage
                            .GetFullFileName(permitType, shipId);
                        new Services.PermitsService.PermitFactory().PermitsManager.DownloadAndInstallPermits(saveData,
                            permitType);
                        InstallEncsIfNeeded(factory);
                        new LoggingFactory().Controller.CpLogger.Log("UpdateEncData finished");
                        new LoggingFactory().Controller.CpLogger.Log("AutomaticUpdateEncData finished");
                        progressReader.SetMessage(string.Empty);
                        UpdateDone?.Invoke(this, EventArgs.Empty);
                    });
        }

        public void StartDownloadEnc(IAskUser askUser, IInformUser informUser)
        {
            // NOTE: StartDownloadEnc must run on the STA thread, because the askUser request must run on the main thread
            if (LicenseFactory.Manager.IsLicensed == false || LicenseFactory.Manager.IsImpersonationActive)
            {
                return;
            }
            // This is the same single-task guard as the automatic path; while a task is unfinished
            // this call does nothing.
            if (DataChangingTask != null && !DataChangingTask.Status.IsAnEndStatus())
            {
                return;
            }
            DataChangingTask = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask("Download " + string.Join(", ", DataSetsRelevantForEnc), false,
                delegate (CancellationToken cancellationToken, PauseToken pauseToken, IProgressReader progress)
                {
                    string baseUrl = GlobalSettingsManager.GetSetting<string>(s => s.DatemadirectWcfRestService);
                    int shipId = LicenseFactory.Manager.CurrentLicense.ShipId;
                    // NOTE: not a UI thread -> create dataset manager with askUser
                    DatasetManagerFactory factory = new DatasetManagerFactory(progress,
                                    baseUrl, cancellationToken, pauseToken);
                    try
                    {
                        // The download's prompts go to the caller's askUser instead of through
                        // factory.Controllers.DatasetDownloader.
                        var downloader = factory.Controllers.GetDatasetDownloaderWithProvidedAskUser(askUser);
                        downloader.DownloadDataSubscriptionsList(shipId, null);
                        // Checked after the list refresh, so an empty result reflects current
                        // subscriptions. It returns normally after raising NotUpdated and never
                        // reaches permits or UpdateDone.
                        if (!DataSetsRelevantForEnc.Any())
                        {
                            var title = "No " + SubscriptionType.FriendlyName() + " Subscription";
                            new LoggingFactory().Controller.CpLogger.Log(title);
                            string activeShipName = LicenseFactory.Manager.CurrentLicense.ShipName;
                            var request = new InformUserRequest
                            {
                                Title = title,
                                Message = "There is no active " + SubscriptionType.FriendlyName() +
                                " license for " + activeShipName + ", therefore you cannot download the data."
                            };
                            informUser.Inform(request, null);
                            NotUpdated?.Invoke(this, title);
                            return;
                        }
                        new LoggingFactory().Controller.CpLogger.Log("Starting UpdateEncData for " + string.Join(", ", DataSetsRelevantForEnc));
                        downloader.UpdateDataSets(shipId,
                            WebRetryMode.AutoRetryPeriodThenAskUser,
                            DataSetsRelevantForEnc);
                    }
                    catch (DownloadLargeDatasetsNotAllowedException)
                    {
                        // After informing the user the exception is rethrown, so the task ends in
                        // failure, while NotUpdated gives listeners the title.
                        var title = "Online updating not activated";
                        new LoggingFactory().Controller.CpLogger.Log(title);
                        var request = new InformUserRequest
                        {
                            Title = title,
                            Message = "Downloading large datasets is not allowed for your vessel." + Environment.NewLine +
                            "Contact digital@vendor.example if you require this service."
                        };
                        informUser.Inform(request, null);
                        NotUpdated?.Invoke(this, title);
                        throw;
                    }
                    catch (Exception e) when (!(e is OperationCanceledException))
                    {
                        // Cancellation skips this catch, so it shows no dialog and raises no
                        // NotUpdated; every other failure is logged, shown with its message, and
                        // rethrown.
                        var title = "The " + string.Join(", ", DataSetsRelevantForEnc) + " data could not be downloaded";
                        new LoggingFactory().Controller.CpLogger.Log(e);
                        informUser.Inform(new InformUserRequest { Title = title, Message = e.Message }, null);
                        NotUpdated?.Invoke(this, title);
                        throw;
                    }
                    // Permit download and ENC installation run outside the try, so their failures
                    // end the task without a dialog or NotUpdated.
                    progress.SetMessage("Downloading permits");
                    var permitType = SubscriptionType.AssociatedPermitType();
                    var saveData = new FileManager.PermitFileManager.PermitFileFactory.PermitFileFactory().GetPermitStorage.GetFullFileName(permitType, shipId);
                    new Services.PermitsService.PermitFactory().PermitsManager.DownloadAndInstallPermits(saveData, permitType);
                    InstallEncsIfNeeded(factory);
                    new LoggingFactory().Controller.CpLogger.Log("UpdateEncData finished");
                    progress.SetMessage(string.Empty);
                    UpdateDone?.Invoke(this, EventArgs.Empty);
                });
        }

        /// <summary>
        /// Installs only when the ENC viewer library reports a valid license; each relevant dataset
        /// uses the given factory, so it shares the task's tokens and progress reader.
        /// </summary>
        private void InstallEncsIfNeeded(DatasetManagerFactory factory)
        {
            if (EncViewer.EncViewerLibrary.HasValidLicense())
            {
                foreach (var datasetName in DataSetsRelevantForEnc)
                {
                    EncViewer.EncViewerLibrary.GetSencManager().InstallEncs(datasetName, factory);
                }
            }
        }

        public void StartImportEnc()
        {
            if (LicenseFactory.Manager.IsLicensed == false || LicenseFactory.Manager.IsImpersonationActive)
            {
                return;
            }
            if (DataChangingTask != null && !DataChangingTask.Status.IsAnEndStatus())
            {
                return;
            }
            // Import uses the same single-task guard but raises neither UpdateDone nor NotUpdated.
            DataChangingTask = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask("Import media", false,
                delegate (CancellationToken cancellationToken, PauseToken pauseToken, IProgressReader progress)
                {
                    string baseUrl = GlobalSettingsManager.GetSetting<string>(s => s.DatemadirectWcfRestService);
                    DatasetManagerFactory factory = new DatasetManagerFactory(progress, baseUrl, cancellationToken, pauseToken);
                    factory.Controllers.DatasetDownloader.ImportData();
                });
        }
    }
}
