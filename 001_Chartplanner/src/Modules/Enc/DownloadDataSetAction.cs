/*
 * Connects a card action to the ENC monitor. Execute starts the download and takes over the
 * monitor's DataChangingTask, so the base class follows that task's status. The monitor's
 * UpdateDone and NotUpdated events refresh the card and are passed on as DownloadDone or
 * DownloadNotDone, each with a message.
 */
using System;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Modules.Enc
{
    /// <summary>
    /// Downloads the ENC datasets of the subscription through the ENC monitor and follows its task.
    /// </summary>
    internal class DownloadDataSetAction : ModuleAction
    {
        private readonly IAskUser _askUser;
        private readonly IInformUser _informUser;
        private readonly IEncMonitor _encMonitor;

        public event EventHandler<string> DownloadDone;
        public event EventHandler<string> DownloadNotDone;

        public DownloadDataSetAction(IAskUser askUser, IInformUser informUser, IEncMonitor encMonitor)
            : base("FileDownloadIcon")
        {
            _askUser = askUser;
            _informUser = informUser;
            _encMonitor = encMonitor;
            // Subscribed once, in the constructor, so every monitor outcome reaches this action
            // whether or not it started the download.
            _encMonitor.UpdateDone += OnUpdateDone;
            _encMonitor.NotUpdated += OnNotUpdated;
        }

        /// <summary>
        /// TaskInfo stays null until the first Execute, so the tooltip reads "Download charts"
        /// until a task has been adopted.
        /// </summary>
        public override string ToolTip => TaskInfo == null ? "Download charts" : $"{TaskInfo.Status} (task number {TaskInfo.Id})";

        /// <summary>
        /// False while impersonation is active, or while the adopted task is Running, Paused or
        /// Stopping.
        /// </summary>
        public override bool CanExecute => !LicenseFactory.Manager.IsImpersonationActive && !IsTaskRunning();

        public override HealthStatus HealthStatus => _encMonitor.DataSetsHealth;

        protected override void Execute()
        {
            _encMonitor.StartDownloadEnc(_askUser, _informUser);
            // Read after StartDownloadEnc returns. SetTaskInfo subscribes to this task's Status
            // changes, and a null task leaves the action without one.
            SetTaskInfo(_encMonitor.DataChangingTask);
        }

        private void OnUpdateDone(object sender, EventArgs e)
        {
            InvokeRefresh();
            // UpdateDone carries no text, so a fixed message is sent; NotUpdated's string is
            // passed on unchanged.
            DownloadDone?.Invoke(this, "Downloaded charts");
        }

        private void OnNotUpdated(object sender, string e)
        {
            InvokeRefresh();
            DownloadNotDone?.Invoke(this, e);
        }
    }
}
