/*
 * Defines a window that launches ADP applications through the SDK helper, and a data context that
 * exposes one command per application. Every command is enabled only when the monitor reports ADP
 * as installed. Any monitor property change raises notifications for all five commands, so
 * bindings fetch new command instances and recheck that condition.
 */
using System.Windows.Input;
using Chartplanner.Windows;
using Chartplanner.WpfUtils;

namespace Chartplanner.ExternalSoftware.AdpSdkManager.Windows
{
    public partial class WindowStartAdpApplication : WindowBase
    {
        public WindowStartAdpApplication(IAdpMonitor adpMonitor, IAdpSdkHelper adpSdkHelper)
        {
            InitializeComponent();
            // The window builds its own data context from the monitor and helper it is given.
            DataContext = new WindowStartAdpApplicationDataContext(adpMonitor, adpSdkHelper);
        }
    }

    public class WindowStartAdpApplicationDataContext : ObservableBase
    {
        private readonly IAdpMonitor _adpMonitor;
        private readonly IAdpSdkHelper _adpSdkHelper;

        public WindowStartAdpApplicationDataContext(IAdpMonitor adpMonitor, IAdpSdkHelper adpSdkHelper)
        {
            _adpMonitor = adpMonitor;
            _adpSdkHelper = adpSdkHelper;

            // Subscribes for the lifetime of the data context, so window commands track the
            // monitor's background checks.
            _adpMonitor.PropertyChanged += AdpMonitor_PropertyChanged;
        }

        /// <summary>
        /// Ignores which property changed; any change makes bindings re-read every command, and the
        /// new commands evaluate CanExecute afresh.
        /// </summary>
        private void AdpMonitor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("StartTotalTideCommand");
            RaisePropertyChanged("StartListOfLightsCommand");
            RaisePropertyChanged("StartAdrs1345Command");
            RaisePropertyChanged("StartAdrs2Command");
            RaisePropertyChanged("StartAdrs6Command");
        }

        /// <summary>
        /// An unknown (null) installation state counts as not installed, so the commands stay
        /// disabled until a check confirms installation.
        /// </summary>
        private bool _isAdpInstalled => _adpMonitor.IsAdpInstalled == true;

        public ICommand StartTotalTideCommand
        {
            get
            {
                // Each read returns a new RelayCommand; the start call is handed straight to the
                // SDK helper.
                return new RelayCommand(
                    _ => _adpSdkHelper.StartTotalTide(),
                    _ => _isAdpInstalled);
            }
        }

        public ICommand StartListOfLightsCommand
        {
            get
            {
                return new RelayCommand(
                    _ => _adpSdkHelper.StartLights(),
                    _ => _isAdpInstalled);
            }
        }

        public ICommand StartAdrs1345Command
        {
            get
            {
                return new RelayCommand(
                    _ => _adpSdkHelper.StartAdrs1345(),
                    _ => _isAdpInstalled);
            }
        }

        public ICommand StartAdrs2Command
        {
            get
            {
                return new RelayCommand(
                    _ => _adpSdkHelper.StartAdrs2(),
                    _ => _isAdpInstalled);
            }
        }

        public ICommand StartAdrs6Command
        {
            get
            {
                return new RelayCommand(
                    _ => _adpSdkHelper.StartAdrs6(),
                    _ => _isAdpInstalled);
            }
        }
    }
}
