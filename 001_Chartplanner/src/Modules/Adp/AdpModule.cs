/*
 * Builds the ADP module entry. It first waits briefly for the shared ADP monitor to decide whether
 * ADP is installed, then registers four actions that share that monitor and one SDK helper. Status
 * text, health and version are read from the monitor each time they are requested, and health also
 * folds in the actions' own health. A monitor change to health or install state triggers a refresh
 * so the UI re-reads these properties.
 */
using Chartplanner.ExternalSoftware.AdpSdkManager;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using System;
using System.Threading.Tasks;

namespace Chartplanner.Modules.Adp
{
    internal class AdpModule : Module
    {
        private const string NAME = "ADP";
        private const string INFO = "The digital service for Radio Signals, List of Lights and TotalTide.";
        private readonly IAdpMonitor _adpMonitor;
        private readonly IAdpSdkHelper _adpSdkHelper;

        public AdpModule()
            : base(NAME, INFO)
        {
            _adpMonitor = AdpMonitor.Instance;
            _adpSdkHelper = new AdpSdkHelper();
            _adpMonitor.PropertyChanged += OnAdpMonitorPropertyChanged;
            // Blocks the constructing thread, polling every 2000 ms until the monitor reports a
            // non-null install state or the configured wait runs out. For example, a setting of 10
            // seconds gives 10000 ms and at most five polls, while 0 or less skips waiting and can
            // leave the state null.
            var interval = 2000;
            var maxWaitIsAdpInstalled = GlobalSettingsManager.GetSetting(s => s.AdpMaxWaitInSecondsForAdpIsInstalled) * 1000;
            while (_adpMonitor.IsAdpInstalled == null && maxWaitIsAdpInstalled > 0)
            {
                Task.Delay(interval).Wait();
                maxWaitIsAdpInstalled -= interval;
            }
            var userInteractionFactory = new UserInteractionFactory();
            var askUser = userInteractionFactory.AskUser;
            var informUser = userInteractionFactory.InformUser;
            // The install, update and start actions share the monitor held here, and update and
            // start also share the SDK helper, so their state matches the module's own status.
            Actions.Add(new ShowHoldingsAction());
            Actions.Add(new InstallAction(askUser, informUser, _adpMonitor));
            Actions.Add(new UpdateAction(_adpMonitor, _adpSdkHelper));
            Actions.Add(new StartAction(_adpMonitor, _adpSdkHelper));
            var loggingFactory = new LoggingFactory();
            loggingFactory.Controller.CpLogger.Log("ADP started");
        }

        public override string StatusText => GetStatusText();

        public override bool IsEnabled => LicenseFactory.Manager.CurrentLicense.AdpModule.IsModuleEnabled;

        public override HealthStatus HealthStatus => GetHealthStatus();

        private HealthStatus GetHealthStatus()
        {
            HealthStatus healthOfActions = GetHealthStatusFromActions();
            HealthStatus healthOfAdpMonitor = _adpMonitor.Health;
            // Takes whichever status has the larger underlying integer, so with the actions at 1
            // and the monitor at 3 the module reports 3.
            return (HealthStatus)Math.Max((int)healthOfActions, (int)healthOfAdpMonitor);
        }

        public override Version Version => _adpMonitor.InstalledAdpSwVersion;

        private string GetStatusText()
        {
            var softwareMessage = GetVersionStatusText(
                _adpMonitor.IsAdpInstalled,
                Version,
                GlobalSettingsManager.GetSetting(s => s.AdpSwVersion));
            var contentMessage = GetContentStatusText();

            return softwareMessage + Environment.NewLine + contentMessage;
        }

        private string GetContentStatusText()
        {
            var contentDate = _adpMonitor.OldestInstalledAdpContent?.WeekSlashYear;

            if (contentDate == null)
            {
                return string.Empty;
            }
            else
            {
                return "Content: " + contentDate;
            }
        }

        private void OnAdpMonitorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAdpMonitor.Health) ||
                e.PropertyName == nameof(IAdpMonitor.IsAdpInstalled))
            {
                InvokeRefresh();
            }
        }
    }
}
