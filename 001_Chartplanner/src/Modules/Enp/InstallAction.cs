/*
 * Installs or updates the e-NP software through a DatasetManager after the user confirms. The
 * action is visible only when the software is missing or an update is available. Visibility,
 * availability, tooltip and health all compare the installed version from IEnpSoftwareDetails with
 * the version held in global settings. The DatasetManager's completion events refresh the action
 * and are forwarded to subscribers.
 */
using Chartplanner.ExternalSoftware.EnpSoftware;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using System;

namespace Chartplanner.Modules.Enp
{
    internal class InstallAction : ModuleAction
    {
        private readonly IAskUser _askUser;
        private readonly IEnpSoftwareDetails _enpSoftwareDetails;
        private readonly DatasetManager _datasetManager;

        public event EventHandler<string> InstallationDone;
        public event EventHandler<string> InstallationNotDone;

        public InstallAction(
            IAskUser askUser,
            IInformUser informUser,
            IEnpSoftwareDetails enpSoftwareDetails) : base("InstallDesktopIcon")
        {
            _askUser = askUser;
            _enpSoftwareDetails = enpSoftwareDetails;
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
            const string question = "Do you want Chartplanner to download and install the e-NP software?";
            // The current tooltip is the dialog title, so the title reads Install or Update
            // depending on the installed state.
            var dialogResult = _askUser.Question(ToolTip, question);

            if (dialogResult == DialogResultEnum.Yes)
            {
                // Only a Yes answer installs the ENPSW dataset; the task info is then handed to
                // the base class.
                var taskInfo = _datasetManager.InstallDataset("ENPSW", ToolTip, "e-NP");
                SetTaskInfo(taskInfo);
            }
        }

        private bool GetIsVisible()
        {
            // Hidden during license impersonation, and also when the installed version is current.
            return
                !LicenseFactory.Manager.IsImpersonationActive &&
                (!_enpSoftwareDetails.IsInstalled || IsNewVersionAvailable());
        }

        private string GetToolTip()
        {
            return _enpSoftwareDetails.IsInstalled ? "Update e-NP Software" : "Install e-NP Software";
        }

        private bool GetCanExecute()
        {
            return
                !IsTaskRunning() &&
                !LicenseFactory.Manager.IsImpersonationActive &&
                (!_enpSoftwareDetails.IsInstalled || IsNewVersionAvailable());
        }

        private HealthStatus GetHealthStatus()
        {
            var globalSettingsVersion = GlobalSettingsManager.GetSetting<Version>(s => s.EnpSwVersion);

            // Installed with a known setting gives Healthy, or Moderate when a newer version is
            // available. Installed without a setting gives None, and not installed gives Bad.
            if (_enpSoftwareDetails.IsInstalled)
            {
                if (globalSettingsVersion != null)
                {
                    return !IsNewVersionAvailable() ?
                        HealthStatus.Healthy :
                        HealthStatus.Moderate;
                }

                return HealthStatus.None;
            }

            return HealthStatus.Bad;
        }

        private bool IsNewVersionAvailable()
        {
            var globalSettingsVersion = GlobalSettingsManager.GetSetting<Version>(s => s.EnpSwVersion);

            // A missing setting or a missing installed version counts as an update, so the action
            // stays visible and runnable as Update even while health is None. Otherwise
            // System.Version compares Major, Minor, Build and Revision in turn: a setting of 2.1
            // against an installed 2.0 gives true.
            return globalSettingsVersion == null || _enpSoftwareDetails.Version == null || globalSettingsVersion > _enpSoftwareDetails.Version;
        }

        private void OnInstallationDone(object sender, EventArgs e)
        {
            InvokeRefresh();

            // Refreshes first, then forwards the original sender with a fixed message.
            InstallationDone?.Invoke(sender, "Installed e-NP software");
        }

        private void OnInstallationNotDone(object sender, string e)
        {
            InvokeRefresh();

            InstallationNotDone?.Invoke(sender, e);
        }
    }
}
