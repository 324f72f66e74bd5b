/*
 * Lets the user launch an ADP application once ADP is installed and no impersonation is active.
 * When the SDK reports ADP as not activated, a modal activation window is shown first, and the
 * start-application dialog opens after it closes either way.
 */
using System.ComponentModel;
using Chartplanner.BackgroundTasks;
using Chartplanner.ExternalSoftware.AdpSdkManager;
using Chartplanner.ExternalSoftware.AdpSdkManager.Windows;
using Chartplanner.License;

namespace Chartplanner.Modules.Adp
{
    internal class StartAction : ModuleAction
    {
        private readonly IAdpMonitor _adpMonitor;
        private readonly IAdpSdkHelper _adpSdkHelper;

        public StartAction(IAdpMonitor adpMonitor, IAdpSdkHelper adpSdkHelper) : base("ApplicationOpenIcon")
        {
            _adpMonitor = adpMonitor;
            _adpSdkHelper = adpSdkHelper;
            _adpMonitor.PropertyChanged += OnAdpMonitorPropertyChanged;
        }

        public override string ToolTip => "Start one of the ADP applications";

        public override bool CanExecute => GetCanExecute();

        public override bool IsVisible => CanExecute;

        protected override void Execute()
        {
            if (!_adpSdkHelper.IsAdpActivated())
            {
                var windowAdpActivationOption = new WindowAdpActivation {Owner = System.Windows.Application.Current?.MainWindow};
                // The three callbacks start the license wizard, activate online, or close the
                // window; the lambdas capture the window variable so the close callback can reach
                // it.
                windowAdpActivationOption.DataContext = new WindowAdpActivationDataContext(
                    () => { _adpSdkHelper.StartLicenseWizard(); },
                    () => { _adpSdkHelper.ActivateAdpOnline(); },
                    () => { windowAdpActivationOption.Close(); });
                windowAdpActivationOption.ShowDialog();
            }

            new WindowStartAdpApplication(_adpMonitor, _adpSdkHelper) {Owner = System.Windows.Application.Current?.MainWindow}.ShowDialog();
        }

        private bool GetCanExecute()
        {
            // A null install state counts as not installed, so the action stays hidden until the
            // monitor has decided.
            return _adpMonitor.IsAdpInstalled == true && LicenseFactory.Manager.IsImpersonationActive == false;
        }

        private void OnAdpMonitorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only install-state changes refresh this action, since CanExecute and IsVisible read
            // no other monitor property.
            if (e.PropertyName == nameof(IAdpMonitor.IsAdpInstalled))
            {
                InvokeRefresh();
            }
        }
    }
}
