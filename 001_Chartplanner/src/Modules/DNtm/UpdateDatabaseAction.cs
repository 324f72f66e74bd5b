/*
 * Runs an NtM database update, either directly online or by a method the user chooses, and relays
 * completion of online updates as its own events. It is visible whenever the license has an API
 * key. It is enabled unless a catalog update is running, no API key is present or impersonation is
 * active. Its health reflects how old the synced NtM data is.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.CatalogManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Services.NtmUpdateService;
using System;

namespace Chartplanner.Modules.DNtm
{
    internal class UpdateDatabaseAction : ModuleAction
    {
        private readonly IAskUser _askUser;

        public event EventHandler<string> UpdateDone;
        public event EventHandler<string> UpdateNotDone;
        
        #region Constructors

        public UpdateDatabaseAction(IAskUser askUser) : base("FileDownloadIcon")
        {
            _askUser = askUser;
        }

        #endregion
        #region Properties

        public override string ToolTip
        {
            get
            {
                return "Update NtM database";
            }
        }

        public override bool CanExecute
        {
            get
            {
                return GetCanExecute();
            }
        }

        public override bool IsVisible
        {
            get
            {
                return LicenseFactory.Manager.CurrentLicense.HasApiKey;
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
            // When prompts are suppressed, the online update runs directly. Otherwise the user
            // chooses the update method. The online route's completion events are forwarded.
            if (_askUser is DontAskUser)
            {
                // Handlers are attached before Get starts the update.
                var getOnlineUpdate = new GetOnlineNtmUpdate(_askUser);
                getOnlineUpdate.UpdateDone += OnUpdateDone;
                getOnlineUpdate.NotUpdated += OnNotUpdated;

                var taskInfo = getOnlineUpdate.Get();
                SetTaskInfo(taskInfo);
            }
            else
            {
                // A null result means no method was chosen, and then nothing runs and TaskInfo is
                // left unchanged.
                var updateNtm = new NtmUpdateServiceFactory().NtmUpdateManager.AskForUpdateMethod();

                if (updateNtm != null)
                {
                    // Only an online update gets handlers, so UpdateDone and UpdateNotDone fire
                    // only for that route.
                    if (updateNtm is GetOnlineNtmUpdate onlineUpdate)
                    {
                        onlineUpdate.UpdateDone += OnUpdateDone;
                        onlineUpdate.NotUpdated += OnNotUpdated;
                    }

                    var taskInfo = updateNtm.Get();
                    SetTaskInfo(taskInfo);
                }
            }
        }

        private bool GetCanExecute()
        {
            // Does not check IsTaskRunning and relies on the global catalog update marker instead.
            return !CatalogUpdateFactory.UpdateIsRunningMarker &&
                LicenseFactory.Manager.CurrentLicense.HasApiKey &&
                !LicenseFactory.Manager.IsImpersonationActive;
        }

        private HealthStatus GetHealthStatus()
        {
            // Health is None whenever the action cannot run, including during a catalog update or
            // impersonation, so in those states the data age is not rated.
            if (!this.CanExecute)
                return HealthStatus.None;

            return DNtmHelper.CalculateNtmAgeHealtStatus();
        }
        
        private void OnUpdateDone(object sender, EventArgs e)
        {
            InvokeRefresh();
            // The original event arguments are dropped, and listeners get a fixed message.
            UpdateDone?.Invoke(sender, "Updated NtM database");
        }

        private void OnNotUpdated(object sender, string e)
        {
            InvokeRefresh();
            UpdateNotDone?.Invoke(sender, e);
        }

        #endregion
    }
}
