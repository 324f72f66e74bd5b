/*
 * Offers to install or update the D-Bookshelf software through a DatasetManager. Visibility,
 * enablement, tooltip and health all derive from the installed and new-version flags of the shared
 * software details. Execute starts a background install only after the user answers Yes. The
 * manager's completion events are relayed: each handler first calls InvokeRefresh, then raises
 * this action's own event.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.ExternalSoftware.LorlavikSoftware;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;
using System;

namespace Chartplanner.Modules.DBookshelf
{
    internal class InstallAction : ModuleAction
    {
        #region Fields

        private readonly IAskUser _askUser;
        private readonly ILorlavikSoftwareDetails _dBookshelfSoftwareDetails;
        /// <summary>
        /// Created and subscribed to once in the constructor, so its handlers stay attached for the
        /// life of this action.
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
        public InstallAction(IAskUser askUser, IInformUser informUser, ILorlavikSoftwareDetails dBookshelfSoftwareDetails) : base("InstallDesktopIcon")
        {
            _askUser = askUser;
            _dBookshelfSoftwareDetails = dBookshelfSoftwareDetails;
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
            // The tooltip doubles as the dialog title, so the question is headed Install or Update
            // according to the current state.
            var answer = _askUser.Question(ToolTip, $"Do you want Chartplanner to download and install the D-Bookshelf software?");

            if (answer == DialogResultEnum.Yes)
            {
                // "DBookshelfSW" names the dataset for the manager. The returned task info is
                // stored so that IsTaskRunning, and therefore CanExecute, can see the running
                // install.
                var taskInfo = _datasetManager.InstallDataset("DBookshelfSW", this.ToolTip, "D-Bookshelf");
                SetTaskInfo(taskInfo);
            }
        }

        private bool GetIsVisible()
        {
            // Hidden only when the software is installed and no new version is reported.
            return !_dBookshelfSoftwareDetails.IsInstalled || _dBookshelfSoftwareDetails.IsNewVersionAvailable;
        }

        private string GetToolTip()
        {
            // The Update wording is chosen only by the new-version flag. Without that flag the
            // text says Install, even if the software is installed.
            if (!_dBookshelfSoftwareDetails.IsNewVersionAvailable)
                return "Install D-Bookshelf Software";

            return "Update D-Bookshelf Software";
        }

        private bool GetCanExecute()
        {
            // Blocked while its own task runs and while license impersonation is active. Otherwise
            // it is allowed under the same condition that makes the action visible.
            return !IsTaskRunning() && !LicenseFactory.Manager.IsImpersonationActive &&
                (!_dBookshelfSoftwareDetails.IsInstalled || _dBookshelfSoftwareDetails.IsNewVersionAvailable);
        }

        private HealthStatus GetHealthStatus()
        {
            // An available update gives Bad, not installed with no update gives None, and
            // installed and current gives Healthy. The module's health is taken from these action
            // values.
            if (!_dBookshelfSoftwareDetails.IsNewVersionAvailable)
            {
                if (!_dBookshelfSoftwareDetails.IsInstalled)
                    return HealthStatus.None;

                else
                    return HealthStatus.Healthy;
            }
            else
                return HealthStatus.Bad;
        }
        
        void OnInstallationDone(object sender, EventArgs e)
        {
            // The manager's event arguments are dropped, and listeners receive a fixed message
            // instead.
            InvokeRefresh();
            InstallationDone?.Invoke(sender, "Installed D-Bookshelf software");
        }

        void OnInstallationNotDone(object sender, string e)
        {
            InvokeRefresh();
            // The manager's failure message is forwarded unchanged.
            InstallationNotDone?.Invoke(sender, e);
        }

        #endregion
    }
}
