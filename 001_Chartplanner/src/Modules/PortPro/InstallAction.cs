/*
 * Card action that installs Port Pro. Execute asks a yes/no question, and only on Yes starts
 * InstallDataset on the action's own DatasetManager and follows the returned task. The manager's
 * InstallationDone and InstallationNotDone events refresh the card and are passed on. Visibility,
 * availability and health all depend on PortProModule.IsInstalled, which checks for the main file
 * on disk, so the action hides itself and reports Healthy as soon as that file exists.
 */
using System;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Modules.PortPro
{
    /// <summary>
    /// Installs Port Pro through the dataset manager after asking the user, then forwards the
    /// result events.
    /// </summary>
    internal class InstallAction : ModuleAction
    {
        private readonly IAskUser _askUser;
        /// <summary>
        /// Created per action in the constructor; its events are wired to this action there.
        /// </summary>
        private readonly DatasetManager _datasetManager;

        public event EventHandler<string> InstallationDone;
        public event EventHandler<string> InstallationNotDone;

        public InstallAction(IAskUser askUser, IInformUser informUser) : base("InstallDesktopIcon")
        {
            _askUser = askUser;
            _datasetManager = new DatasetManager(askUser, informUser);
            _datasetManager.InstallationDone += OnInstallationDone;
            _datasetManager.InstallationNotDone += OnInstallationNotDone;
        }

        public override bool IsVisible => !PortProModule.IsInstalled;

        public override string ToolTip => "Install Port Pro";

        /// <summary>
        /// False while the install task runs, while impersonation is active, or once the main file
        /// exists.
        /// </summary>
        public override bool CanExecute => !IsTaskRunning() && !LicenseFactory.Manager.IsImpersonationActive && !PortProModule.IsInstalled;

        public override HealthStatus HealthStatus => PortProModule.IsInstalled ? HealthStatus.Healthy : HealthStatus.None;

        protected override void Execute()
        {
            // The tooltip text doubles as the dialog title.
            var answer = _askUser.Question(ToolTip, "Do you want Chartplanner to download and install Port Pro?");

            if (answer == DialogResultEnum.Yes)
            {
                var taskInfo = _datasetManager.InstallDataset("PortPro", ToolTip, "Port Pro");
                // Any answer other than Yes leaves the current task, and so CanExecute, unchanged.
                SetTaskInfo(taskInfo);
            }
        }

        private void OnInstallationDone(object sender, EventArgs e)
        {
            InvokeRefresh();
            // The sender passed on is the dataset manager, not this action.
            InstallationDone?.Invoke(sender, "Installed Port Pro");
        }

        private void OnInstallationNotDone(object sender, string e)
        {
            InvokeRefresh();
            InstallationNotDone?.Invoke(sender, e);
        }
    }
}
