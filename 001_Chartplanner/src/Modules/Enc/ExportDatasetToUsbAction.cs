/*
 * Opens a USB management dialog for the monitor's subscription type and records the export task
 * once the dialog reports that it has started. The tooltip switches from a fixed label to the
 * task's status and id as soon as a task is stored. A new export is blocked while that task runs
 * or while impersonation is active.
 */
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Windows.TaskSelection.TaskSelectionWindows;

namespace Chartplanner.Modules.Enc
{
    internal class ExportDatasetToUsbAction : ModuleAction
    {
        #region Fields

        /// <summary>
        /// Supplies the subscription type passed to each new USB selection dialog.
        /// </summary>
        private readonly IEncMonitor _encMonitor;

        #endregion
        #region Constructors

        public ExportDatasetToUsbAction(IEncMonitor encMonitor) : base("UsbIcon")
        {
            _encMonitor = encMonitor;
        }

        #endregion
        #region Properties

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

        #endregion
        #region Methods

        protected override void Execute()
        {
            // A new dialog is built on every execution, with the monitor's subscription type as it
            // is at that moment.
            var selectionWindow = new UsbManagementTaskSelection(_encMonitor.SubscriptionType);
            selectionWindow.ExportingHasStartedEvent += (sender, e) =>
            {
                // Unlike the ENC path export, the task info is stored before the dialog is closed.
                SetTaskInfo(selectionWindow.Task);
                selectionWindow.Close();
            };

            selectionWindow.ShowDialog();
        }

        private string GetToolTip()
        {
            if (TaskInfo == null)
                return "Export downloaded charts to USB";

            // Once a task has been stored, the tooltip reads its status followed by "(task number"
            // and its id.
            return $"{TaskInfo.Status} (task number {TaskInfo.Id})";
        }

        private bool GetCanExecute()
        {
            return !LicenseFactory.Manager.IsImpersonationActive && !IsTaskRunning();
        }

        #endregion
    }
}
