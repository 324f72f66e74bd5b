/*
 * Checks for Chartplanner software updates and applies them along one of two paths. With a
 * DontAskUser it runs as a tracked background task that reports through the progress reader;
 * otherwise it runs on a thread-pool thread with dialogs that inform and ask the user. Both paths
 * set a busy flag that disables the action, report outcomes through the three events, and finish
 * by clearing the flag and asking the restart manager to restart if required. Health compares the
 * stored latest version setting with the entry assembly version.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Manager;
using Chartplanner.Manager.ChartplannerUpdateManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using ApplicationManager = Chartplanner.Manager.ApplicationManager;

namespace Chartplanner.Modules.Chartplanner
{
    internal class UpdateSoftwareAction : ModuleAction
    {
        /// <summary>
        /// True while either update path is running, which makes CanExecute false. Both paths clear
        /// it in a finally block, so it also resets after an exception or an early return.
        /// </summary>
        private bool _handleSoftwareUpdatesIsBusy;
        private readonly IAskUser _askUser;
        private readonly IInformUser _informUser;
        /// <summary>
        /// Backing field for AvailableSoftwareUpdates, holding the last text returned by
        /// GetUpdateInformation.
        /// </summary>
        private string _availableSoftwareUpdates;

        public UpdateSoftwareAction(IAskUser askUser, IInformUser informUser) : base("FileDownloadIcon")
        {
            _askUser = askUser;
            _informUser = informUser;
        }

        public override string ToolTip => "Update Chartplanner software";

        public override bool CanExecute => !_handleSoftwareUpdatesIsBusy;

        public override HealthStatus HealthStatus => GetHealthStatus();

        protected override void Execute()
        {
            if (_askUser is DontAskUser)
            {
                var taskInfo = InstallUpdateInBackground();
                SetTaskInfo(taskInfo);
            }
            else
            {
                // The task is not awaited, so Execute returns at once; the continuation shows the
                // aggregated exception only when InstallUpdate has thrown.
                Task.Run(InstallUpdate).ContinueWith(t =>
                {
                    if (t.IsFaulted && t.Exception != null)
                    {
                        new UserInteractionFactory().Error.Show(t.Exception);
                    }
                });
            }
        }

        private ITaskInfo InstallUpdateInBackground()
        {
            var backgroundTaskManagerFactory = new BackgroundTaskManagerFactory();

            // The background path shows no dialogs: each outcome is reported only through the
            // progress reader, the log and the events.
            return backgroundTaskManagerFactory.BackgroundTaskManager.StartTask("Chartplanner software update", false, (cancellationToken, pauseToken, progressReader) =>
            {
                try
                {
                    _handleSoftwareUpdatesIsBusy = true;
                    var updateManager = new ChartplannerVersionFactory().ChartplannerVersionManager;
                    progressReader.SetMessage("Getting update information");
                    AvailableSoftwareUpdates = updateManager.GetUpdateInformation();

                    // The unknown result is checked first, and it also covers a null reply because
                    // the property setter maps null to SoftwareUpdatesUnknown.
                    if (AvailableSoftwareUpdates == Defines.SoftwareUpdatesUnknown)
                    {
                        var message = "Connection failure";
                        progressReader.SetMessage(message);
                        new LoggingFactory().Controller.CpLogger.Log(message);
                        SoftwareUpdatesUnknown?.Invoke(this, message);

                        return;
                    }
                    if (AvailableSoftwareUpdates == Defines.SoftwareUpToDate)
                    {
                        progressReader.SetPercentageCompleted(100);
                        progressReader.SetMessage(string.Empty);
                        _handleSoftwareUpdatesIsBusy = false;
                        var message = "Chartplanner software already up to date.";
                        SoftwareUpToDate?.Invoke(this, message);

                        return;
                    }
                    // Refreshes before the long-running apply so the UI re-reads CanExecute, which
                    // the busy flag now holds false.
                    InvokeRefresh();
                    updateManager.ApplyAllUpdatesInBackground(progressReader);
                    // Re-reads the update information after applying, so the stored text reflects
                    // the state after the update.
                    AvailableSoftwareUpdates = updateManager.GetUpdateInformation();
                    _handleSoftwareUpdatesIsBusy = false;
                    UpdatedSoftware?.Invoke(this, "Updated Chartplanner software");
                }
                finally
                {
                    _handleSoftwareUpdatesIsBusy = false;
                    // Runs after success, an early return or an exception, so a restart is checked
                    // even when nothing was applied.
                    ApplicationManager.RestartManager.Instance.RestartIfRequired();
                }
            });
        }

        private void InstallUpdate()
        {
            try
            {
                _handleSoftwareUpdatesIsBusy = true;
                var updateManager = new ChartplannerVersionFactory().ChartplannerVersionManager;
                AvailableSoftwareUpdates = updateManager.GetUpdateInformation();

                if (AvailableSoftwareUpdates == Defines.SoftwareUpdatesUnknown)
                {
                    // The configured update URL goes only into the details of the failure message,
                    // so the user can see which address was checked.
                    var updateUrlAdress = GlobalSettingsManager.GetSetting(s => s.ChartplannerUpdateUrl);
                    var informUserRequest = new InformUserRequest
                    {
                        Title = "Unable to check for Chartplanner update",
                        Message = "Cannot connect to the internet. Please check your connection",
                        Details =
                            "We cannot check for Chartplanner update right now." + Environment.NewLine + "Update Url: " + updateUrlAdress
                    };

                    _informUser.Inform(informUserRequest);

                    var message = "Connection failure";
                    new LoggingFactory().Controller.CpLogger.Log(message);
                    SoftwareUpdatesUnknown?.Invoke(this, message);

                    return;
                }

                if (AvailableSoftwareUpdates == Defines.SoftwareUpToDate)
                {
                    var message = "You have the latest version of Chartplanner";
                    _informUser.Inform(new InformUserRequest {Title = "Up to date", Message = message});
                    SoftwareUpToDate?.Invoke(this, message);

                    return;
                }
                InvokeRefresh();
                // The prompt appends the update text returned by the manager below the question.
                var question = "Do you want to download and install the latest Chartplanner software?" + Environment.NewLine + AvailableSoftwareUpdates;

                if (_askUser.Question("Update available", question) == DialogResultEnum.Yes)
                {
                    // Only a Yes applies updates, driving a progress dialog with a 0 to 100 range.
                    // Any other answer returns without raising an event, though the finally block
                    // still runs.
                    updateManager.ApplyAllUpdates(new UserInteractionFactory().ShowProgressIndicator.ShowDialog("Updating Chartplanner", "", 0, 100));
                    AvailableSoftwareUpdates = updateManager.GetUpdateInformation();
                    UpdatedSoftware?.Invoke(this, "Updated Chartplanner software");
                }
            }
            finally
            {
                _handleSoftwareUpdatesIsBusy = false;
                ApplicationManager.RestartManager.Instance.RestartIfRequired();
            }
        }

        private HealthStatus GetHealthStatus()
        {
            var latestVersion = GlobalSettingsManager.GetSetting(s => s.LatestChartplannerVersion);
            if (latestVersion == null)
            {
                return HealthStatus.None;
            }

            var installedVersion = Assembly.GetEntryAssembly()?.GetName().Version;

            return latestVersion > installedVersion ? HealthStatus.Bad : HealthStatus.Healthy;
        }

        private string AvailableSoftwareUpdates
        {
            get => _availableSoftwareUpdates;
            set
            {
                _availableSoftwareUpdates = value;
                // Null is replaced by SoftwareUpdatesUnknown, so a missing reply takes the
                // connection-failure branch in both paths.
                if (_availableSoftwareUpdates == null)
                {
                    _availableSoftwareUpdates = Defines.SoftwareUpdatesUnknown;
                }
            }
        }

        public event EventHandler<string> SoftwareUpdatesUnknown;

        public event EventHandler<string> SoftwareUpToDate;

        public event EventHandler<string> UpdatedSoftware;
    }
}
