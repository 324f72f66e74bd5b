/*
 * Offers to download and install the Voyage Planning runtime when the license enables it and the
 * runtime library is not yet installed. After the user confirms, the installer runs as a tracked
 * task. Its completion events refresh this action and are forwarded through this class's own
 * events.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.EncViewer;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Modules.Chartplanner
{
    internal class InstallEncxRuntimeAction : ModuleAction
    {
        private readonly IAskUser _askUser;
        private readonly EncxDllInstaller _encxDllInstaller;

        /// <inheritdoc />
        /// <summary>
        /// Create a new instance of a InstallEncxRuntimeAction
        /// </summary>
        public InstallEncxRuntimeAction(IAskUser askUser, EncxDllInstaller encxDllInstaller) : base("InstallDesktopIcon")
        {
            _askUser = askUser;
            _encxDllInstaller = encxDllInstaller;
            _encxDllInstaller.InstallationDone += OnInstallationDone;
            _encxDllInstaller.InstallationNotDone += OnInstallationNotDone;
        }

        /// <inheritdoc />
        public override bool IsVisible => GetIsVisible();

        /// <inheritdoc />
        public override string ToolTip => "Install the latest version of the Voyage Planning runtime";

        /// <inheritdoc />
        public override bool CanExecute => GetCanExecute();

        /// <inheritdoc />
        public override HealthStatus HealthStatus => GetHealthStatus();

        /// <inheritdoc />
        protected override void Execute()
        {
            if (_askUser.Question("Install Voyage Planning runtime?", "Do you want Chartplanner to download and install the Voyage Planning runtime?") ==
                DialogResultEnum.Yes)
            {
                var taskInfo = _encxDllInstaller.DownloadAndInstall("Download Voyage Planning runtime");
                SetTaskInfo(taskInfo);
            }
        }

        private static bool GetIsVisible()
        {
            // Visible only while Voyage Planning is licensed and the runtime is missing, so the
            // action disappears once installation succeeds and the next refresh re-reads this.
            return LicenseFactory.Manager.CurrentLicense.IsVoyagePlanningEnabled && !EncViewerLibrary.IsEncxDllInstalled;
        }

        private bool GetCanExecute()
        {
            // Adds to the visibility rule that no task is running, the manager is licensed and no
            // impersonation is active.
            return !IsTaskRunning() && LicenseFactory.Manager.IsLicensed && LicenseFactory.Manager.CurrentLicense.IsVoyagePlanningEnabled &&
                   !LicenseFactory.Manager.IsImpersonationActive && !EncViewerLibrary.IsEncxDllInstalled;
        }

        private HealthStatus GetHealthStatus()
        {
            // Reports None rather than a bad state while the runtime is missing, and Healthy once
            // it is installed.
            return EncViewerLibrary.IsEncxDllInstalled == false ? HealthStatus.None : HealthStatus.Healthy;
        }

        private void OnInstallationDone(object sender, EventArgs e)
        {
            InvokeRefresh();
            // The success handler unsubscribes itself, so only the first success refreshes and is
            // forwarded; the failure handler stays subscribed and forwards every failure.
            _encxDllInstaller.InstallationDone -= OnInstallationDone;
            InstallationDone?.Invoke(sender, e);
        }

        private void OnInstallationNotDone(object sender, string e)
        {
            InvokeRefresh();
            InstallationNotDone?.Invoke(sender, e);
        }

        public event EventHandler InstallationDone;
        public event EventHandler<string> InstallationNotDone;
    }
}
