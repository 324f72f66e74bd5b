/*
 * Starts a catalog update through a new update controller. When the working set has items, it
 * first asks for confirmation because the update discards them. Health grades the catalog by days
 * since its last update. The controller's outcome events refresh the action and are re-raised as
 * DatabaseUpdated or DatabaseNotUpdated with this action as sender.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.CatalogManager;
using Chartplanner.Manager.CatalogUpdateManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;

namespace Chartplanner.Modules.Chartplanner
{
    internal class UpdateDatabaseAction : ModuleAction
    {
        private readonly IAskUser _askUser;
        private readonly IMainModel _mainModel;

        public UpdateDatabaseAction(IAskUser askUser, IMainModel mainModel) : base("DatabaseIcon")
        {
            _askUser = askUser;
            _mainModel = mainModel;
        }

        public override string ToolTip => "Update Chartplanner catalog";

        public override bool CanExecute => GetCanExecute();

        public override HealthStatus HealthStatus => GetHealthStatus();

        protected override void Execute()
        {
            if (_mainModel.WorkingSetHasItems)
            {
                var message = "When you update Chartplanner you will lose changes made in the publication selection and current route." + Environment.NewLine + Environment.NewLine +
                              "Do you want to continue?";

                // Any answer other than Yes cancels, so a closed or cancelled dialog also leaves
                // the working set untouched.
                if (_askUser.Question("Continue update", message) != DialogResultEnum.Yes)
                {
                    return;
                }
            }

            // A DontAskUser instance means no dialogs, and the update then runs in silent mode.
            var silent = _askUser is DontAskUser;

            var updateController = new RequestUpdateController();
            updateController.UpdateDone += OnUpdateDone;
            updateController.NotUpdated += OnNotUpdated;

            var taskInfo = updateController.UpdateCatalog(silent);
            SetTaskInfo(taskInfo);
        }

        private bool GetCanExecute()
        {
            // Blocked while the catalog update marker is set, before the NTM data is loaded, or
            // during impersonation.
            return CatalogUpdateFactory.UpdateIsRunningMarker == false && _mainModel.NtmLoaded && !LicenseFactory.Manager.IsImpersonationActive;
        }

        private HealthStatus GetHealthStatus()
        {
            // Rounds the age up to whole days, measured from today's UTC midnight. An update 7
            // days and 6 hours before midnight gives 7.25, which counts as 8 days and is Moderate.
            // Up to 7 days is Healthy, 8 to 14 is Moderate, and anything beyond is Bad.
            var actualAgeOfCatalog = Math.Ceiling((DateTime.UtcNow.Date - ApplicationInformation.LastCatalogUpdate).TotalDays);

            if (actualAgeOfCatalog <= 7)
            {
                return HealthStatus.Healthy;
            }

            if (actualAgeOfCatalog <= 14)
            {
                return HealthStatus.Moderate;
            }

            return HealthStatus.Bad;
        }

        private void OnUpdateDone(object sender, string e)
        {
            InvokeRefresh();
            DatabaseUpdated?.Invoke(this, "Updated Chartplanner catalog");
        }

        private void OnNotUpdated(object sender, string e)
        {
            InvokeRefresh();
            DatabaseNotUpdated?.Invoke(this, e);
        }

        public event EventHandler<string> DatabaseUpdated;
        public event EventHandler<string> DatabaseNotUpdated;
    };
}
