/*
 * Offers to download and install, or update, the ADP software through a dataset manager. It pauses
 * the shared ADP monitor while the install runs and resumes it when the manager reports success or
 * failure. Visibility, enablement, tooltip and health are recomputed from the monitor on each
 * read, and any monitor property change triggers a refresh. The outcome is re-raised through this
 * class's own two events.
 */
using System;
using System.ComponentModel;
using Chartplanner.BackgroundTasks;
using Chartplanner.ExternalSoftware.AdpSdkManager;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Modules.Adp
{
    internal class InstallAction : ModuleAction
    {
        private readonly IAskUser _askUser;
        private readonly IAdpMonitor _adpMonitor;
        private readonly DatasetManager _datasetManager;

        public InstallAction(IAskUser askUser, IInformUser informUser, IAdpMonitor adpMonitor) : base("InstallDesktopIcon")
        {
            _askUser = askUser;
            _adpMonitor = adpMonitor;
            _adpMonitor.PropertyChanged += OnAdpMonitorPropertyChanged;

            _datasetManager = new DatasetManager(askUser, informUser);
            _datasetManager.InstallationDone += OnInstallationDone;
            _datasetManager.InstallationNotDone += OnInstallationNotDone;
        }

        public override bool IsVisible => CanExecute;

        public override string ToolTip => GetToolTip();

        public override bool CanExecute => GetCanExecute();

        public override HealthStatus HealthStatus => GetHealthStatus();

        public override ITaskInfo TaskInfo => base.TaskInfo;

        protected override void Execute()
        {
            if (_askUser.Question(ActionToolTip(), "Do you want Chartplanner to download and install the ADP software?") ==
                DialogResultEnum.Yes)
            {
                // The monitor stays paused until OnInstallationDone or OnInstallationNotDone calls
                // UnPause, so both manager outcomes must keep reaching those handlers.
                _adpMonitor.Pause();
                var taskInfo = _datasetManager.InstallDataset("ADPSW", ActionToolTip(), "ADP");
                SetTaskInfo(taskInfo);
            }
        }

        private string GetToolTip()
        {
            if (TaskInfo == null)
            {
                return ActionToolTip();
            }

            // Once a task has been started, the tooltip shows its status and id instead of the
            // action name.
            return $"{TaskInfo.Status} (task number {TaskInfo.Id})";
        }

        private string ActionToolTip()
        {
            // Only an explicit true selects the update wording; false and null both read as
            // install.
            return _adpMonitor.IsNewAdpSoftwareAvailable == true ? "Update ADP Software" : "Install ADP Software";
        }

        private bool GetCanExecute()
        {
            // Requires no impersonation and no running task, plus either ADP known to be missing
            // (null does not count) or a newer version available.
            return LicenseFactory.Manager.IsImpersonationActive == false && !IsTaskRunning() &&
                   (_adpMonitor.IsAdpInstalled == false || _adpMonitor.IsNewAdpSoftwareAvailable == true);
        }

        private HealthStatus GetHealthStatus()
        {
            // Maps an unknown install state to None, installed to Healthy and not installed to
            // Bad.
            return _adpMonitor.IsAdpInstalled == null ? HealthStatus.None :
                _adpMonitor.IsAdpInstalled.Value ? HealthStatus.Healthy :
                HealthStatus.Bad;
        }

        private void OnAdpMonitorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvokeRefresh();
        }

        private void OnInstallationDone(object sender, EventArgs e)
        {
            _adpMonitor.UnPause();
            InstallationDone?.Invoke(sender, "Installed ADP software");
        }

        private void OnInstallationNotDone(object sender, string e)
        {
            _adpMonitor.UnPause();
            InstallationNotDone?.Invoke(sender, e);
        }

        public event EventHandler<string> InstallationDone;
        public event EventHandler<string> InstallationNotDone;
    }
}
