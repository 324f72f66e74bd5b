/*
 * Starts a catalog update and reports the result through the UpdateDone and NotUpdated events. It
 * throws while the running marker is set. Without user interaction it runs the database update
 * process directly and relays that process's events. With interaction it shows the task selection
 * dialog and then decides the result by comparing the last catalog update date from before and
 * after.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Windows.TaskSelection.TaskSelectionWindows;

namespace Chartplanner.Manager.CatalogUpdateManager
{
    public class RequestUpdateController
    {
        public event EventHandler<string>? UpdateDone;
        public event EventHandler<string>? NotUpdated;

        /// <summary>
        /// Only the non-interactive path returns task info. The dialog path raises one of the
        /// events synchronously and then returns null.
        /// </summary>
        public ITaskInfo? UpdateCatalog(bool suppressUserInteraction)
        {
            if (CatalogUpdateFactory.UpdateIsRunningMarker)
            {
                throw new Exception("A catalog update is already running");
            }

            if (suppressUserInteraction)
            {
                ProcessDbUpdateManager dbProcess = new();
                // The handlers are attached before UpdateViaWcfRequest starts, so events the
                // process raises while running are relayed too.
                dbProcess.UpdateDone += OnUpdateDone;
                dbProcess.NotUpdated += OnNotUpdated;

                return dbProcess.UpdateViaWcfRequest(suppressUserInteraction);
            }
            else
            {
                // The dialog runs the update it offers itself; the catalog date tells whether it did.
                var lastCatalogUpdate = ApplicationInformation.LastCatalogUpdate;
                new CatalogUpdateTaskSelection().ShowDialog();
                if (ApplicationInformation.LastCatalogUpdate != lastCatalogUpdate)
                    OnUpdateDone(this, EventArgs.Empty);
                else
                    OnNotUpdated(this, "The catalog was not updated");
            }

            return null;
        }

        private void OnUpdateDone(object sender, EventArgs e)
        {
            // The inner process's sender and arguments are dropped; listeners always see this
            // controller and the fixed text "Update done".
            UpdateDone?.Invoke(this, "Update done");
        }

        private void OnNotUpdated(object sender, string e)
        {
            NotUpdated?.Invoke(this, e);
        }
    }
}
