/*
 * Opens a task selection dialog for exporting downloaded charts to the configured ENC export path,
 * and records the export task once the dialog reports that it has started. Until a task exists,
 * the tooltip names the target path. After that it shows the task's status and id.
 */
using Chartplanner.License;
using Chartplanner.Manager.Settings;
using Chartplanner.Windows.TaskSelection.TaskSelectionWindows;

namespace Chartplanner.Modules.Enc
{
    internal class ExportDatasetToEncPathAction : ModuleAction
    {
        public ExportDatasetToEncPathAction() : base("FileExportIcon")
        { }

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

        protected override void Execute()
        {
            var taskSelectionWindow = new ExportToEncPathTaskSelection();
            // The handler closes the modal dialog and then stores its Task. The stored task info
            // is what IsTaskRunning and the tooltip read afterwards.
            taskSelectionWindow.ExportingHasStartedEvent += (sender, args) =>
            {
                taskSelectionWindow.Close();
                SetTaskInfo(taskSelectionWindow.Task);
            };

            taskSelectionWindow.ShowDialog();
        }

        #region Helpers

        private string GetToolTip()
        {
            // The export path is read from global settings on every call, so a changed setting
            // shows immediately.
            if (TaskInfo == null)
                return $"Export downloaded charts to '{GlobalSettingsManager.GetSetting(s => s.EncExportPath)}'";

            return $"{TaskInfo.Status} (task number {TaskInfo.Id})";
        }

        private bool GetCanExecute()
        {
            // Blocked during license impersonation and while the stored export task is still
            // running.
            return !LicenseFactory.Manager.IsImpersonationActive && !IsTaskRunning();
        }

        #endregion
    }
}
