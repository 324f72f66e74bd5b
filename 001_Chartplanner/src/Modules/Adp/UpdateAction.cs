/*
 * Exposes an ADP update command that opens a modal update window when run. Its visibility, health
 * and availability follow an IAdpMonitor.
 */
using System.Windows;

using Chartplanner.ExternalSoftware.AdpSdkManager;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Windows.TaskSelection.TaskSelectionWindows;

namespace Chartplanner.Modules.Adp
{
    internal class UpdateAction : ModuleAction
    {
        private readonly IAdpMonitor _adpMonitor;
        private readonly IAdpSdkHelper _adpSdkHelper;

        public UpdateAction(IAdpMonitor adpMonitor, IAdpSdkHelper adpSdkHelper)
            : base("FileDownloadIcon")
        {
            _adpMonitor = adpMonitor;
            _adpSdkHelper = adpSdkHelper;

            // Any monitor property change triggers a refresh, so the properties below are read
            // again.
            _adpMonitor.PropertyChanged += OnAdpMonitorPropertyChanged;
        }

        public override HealthStatus HealthStatus => _adpMonitor.Health;
        /// <summary>
        /// Compared with true, so both a null and a false install state hide the action.
        /// </summary>
        public override bool IsVisible => _adpMonitor.IsAdpInstalled == true;

        public override string ToolTip => "Update ADP content or license";
        public override bool CanExecute => GetCanExecute();

        protected override void Execute()
        {
            var updateWindow =
                new UpdateAdpTaskSelection(_adpSdkHelper);
            updateWindow.ShowDialog();
        }

        private bool GetCanExecute()
        {
            // Runnable only when IsTaskRunning is false, no license impersonation is active and
            // ADP is installed.
            return
                !IsTaskRunning() &&
                !LicenseFactory.Manager.IsImpersonationActive &&
                _adpMonitor.IsAdpInstalled == true;
        }

        private void OnAdpMonitorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            InvokeRefresh();
        }
    }
}
