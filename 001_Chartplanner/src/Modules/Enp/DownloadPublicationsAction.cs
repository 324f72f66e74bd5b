/*
 * Offers a download of the publications dataset. After the user confirms, a DatasetManager
 * installs it, and its completion events refresh this action and are forwarded to subscribers.
 * Health comes from the installed publications version found on disk and the version held in
 * global settings.
 */
using System;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Modules.Enp
{
    internal class DownloadPublicationsAction : ModuleAction
    {
        private readonly IAskUser _askUser;
        private readonly DatasetManager _datasetManager;

        public event EventHandler<string> InstallationDone;
        public event EventHandler<string> InstallationNotDone;

        public DownloadPublicationsAction(
            IAskUser askUser,
            IInformUser informUser) : base("FileDownloadIcon")
        {
            _askUser = askUser;
            // This action owns its own DatasetManager, whose completion events are wired here.
            _datasetManager = new DatasetManager(askUser, informUser);

            _datasetManager.InstallationDone += OnInstallationDone;
            _datasetManager.InstallationNotDone += OnInstallationNotDone;
        }

        public override bool IsVisible => GetIsVisible();
        public override string ToolTip => GetToolTip();
        public override bool CanExecute => GetCanExecute();
        public override HealthStatus HealthStatus => GetHealthStatus();

        protected override void Execute()
        {
            const string question = "Do you want Chartplanner to download the latest e-NP publications?";
            var dialogResult = _askUser.Question(ToolTip, question);

            // Only an explicit Yes starts the download; any other answer does nothing.
            if (dialogResult == DialogResultEnum.Yes)
            {
                var taskInfo = _datasetManager.InstallDataset("EnpPublications", ToolTip, "e-NP Publications");
                // The returned task info goes to the base class.
                SetTaskInfo(taskInfo);
            }
        }

        private bool GetIsVisible()
        {
            return !LicenseFactory.Manager.IsImpersonationActive;
        }

        private string GetToolTip()
        {
            return "Download latest e-NP Publications";
        }

        private bool GetCanExecute()
        {
            return
                !IsTaskRunning() &&
                !LicenseFactory.Manager.IsImpersonationActive;
        }

        private HealthStatus GetHealthStatus()
        {
            // Both checks read the storage folder each time HealthStatus is read.
            var isInstalled = EnpPublicationsVersionManager.IsInstalled();
            var isNewVersionAvailable = EnpPublicationsVersionManager.IsNewVersionAvailable();

            // Installed with a newer version available gives Moderate, and installed and current
            // gives Healthy. Not installed gives Bad, whatever IsNewVersionAvailable returns.
            if (isInstalled)
            {
                return isNewVersionAvailable ?
                    HealthStatus.Moderate :
                    HealthStatus.Healthy;
            }

            return HealthStatus.Bad;
        }

        private void OnInstallationDone(object sender, EventArgs e)
        {
            // The refresh runs before the event is forwarded. The original sender is passed on
            // with a fixed message, while the not-done path forwards the manager's own message.
            InvokeRefresh();

            InstallationDone?.Invoke(sender, "Download done");
        }

        private void OnInstallationNotDone(object sender, string e)
        {
            InvokeRefresh();

            InstallationNotDone?.Invoke(sender, e);
        }
    }
}
