/*
 * Offers to install or update the D-Log software through its own DatasetManager. Visibility,
 * enablement, tooltip and health follow the installed and new-version flags of the shared
 * DLogSoftwareDetails. Execute asks the user first and starts the install only on Yes. Completion
 * and failure from the manager trigger a refresh and are then re-raised as this action's events.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.ExternalSoftware.DLogSoftware;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;
using System;

namespace Chartplanner.Modules.DLog
{
    internal class InstallAction : ModuleAction
    {
        #region Fields

        private readonly IAskUser _askUser;
        private readonly IDlogSoftwareDetails _dlogSoftwareDetails;
        /// <summary>
        /// Owned by this action. It is created in the constructor, where its two events are
        /// subscribed once.
        /// </summary>
        private readonly DatasetManager _datasetManager;

        #endregion
        #region Events

        public event EventHandler<string> InstallationDone;
        public event EventHandler<string> InstallationNotDone;
        
        #endregion
        #region Constructors

        /// <summary>
        /// The base constructor receives the icon resource name.
        /// </summary>
        public InstallAction(IAskUser askUser, IInformUser informUser, IDlogSoftwareDetails dlogSoftwareDetails) : base("InstallDesktopIcon")
        {
            _askUser = askUser;
            _dlogSoftwareDetails = dlogSoftwareDetails;
            _datasetManager = new DatasetManager(askUser, informUser);
            _datasetManager.InstallationDone += OnInstallationDone;
            _datasetManager.InstallationNotDone += OnInstallationNotDone;
        }

        #endregion
        #region Properties

        public override bool IsVisible
        {
            get
            {
                return GetIsVisible();
            }
        }

        public override string ToolTip
        {
            get
            {
                return GetToolTip();
            }
        }

        public override bool CanExecute
        {
            get
            {
                return GetCanExecute();
            }
        }
                
        public override HealthStatus HealthStatus
        {
            get
            {
                return GetHealthStatus();
            }
        }

        #endregion
        #region Methods

        protected override void Execute()
        {
            // The current tooltip, Install or Update, becomes the question's title.
            var answer = _askUser.Question(ToolTip, $"Do you want Chartplanner to download and install the D-Log software?");

            if (answer == DialogResultEnum.Yes)
            {
                // "DLogSW" names the dataset. Storing the returned task info lets IsTaskRunning
                // report the install as running, which disables CanExecute until it ends.
                var taskInfo = _datasetManager.InstallDataset("DLogSW", this.ToolTip, "D-Log");
                SetTaskInfo(taskInfo);
            }
        }

        private bool GetIsVisible()
        {
            // Hidden only when installed with no new version reported.
            return !_dlogSoftwareDetails.IsInstalled || _dlogSoftwareDetails.IsNewVersionAvailable;
        }

        private string GetToolTip()
        {
            // The wording depends only on the new-version flag, so an uninstalled product with no
            // update flagged reads Install.
            if (!_dlogSoftwareDetails.IsNewVersionAvailable)
                return "Install D-Log Software";

            return "Update D-Log Software";
        }

        private bool GetCanExecute()
        {
            // Requires no running task of this action and no license impersonation, plus the same
            // install-or-update condition that controls visibility.
            return !IsTaskRunning() && !LicenseFactory.Manager.IsImpersonationActive &&
                (!_dlogSoftwareDetails.IsInstalled || _dlogSoftwareDetails.IsNewVersionAvailable);
        }

        private HealthStatus GetHealthStatus()
        {
            // An update available gives Bad, not installed gives None, and installed and up to
            // date gives Healthy. DLogModule ranks these values to get its own health.
            if (!_dlogSoftwareDetails.IsNewVersionAvailable)
            {
                if (!_dlogSoftwareDetails.IsInstalled)
                    return HealthStatus.None;

                else
                    return HealthStatus.Healthy;
            }
            else
                return HealthStatus.Bad;
        }
        
        void OnInstallationDone(object sender, EventArgs e)
        {
            // Refresh is invoked first, then a fixed message is sent and the manager's original
            // arguments are not passed on.
            InvokeRefresh();
            InstallationDone?.Invoke(sender, "Installed DLog software");
        }

        void OnInstallationNotDone(object sender, string e)
        {
            InvokeRefresh();
            // The manager's failure text is relayed unchanged.
            InstallationNotDone?.Invoke(sender, e);
        }

        #endregion
    }
}
