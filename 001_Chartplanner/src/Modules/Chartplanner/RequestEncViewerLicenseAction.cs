/*
 * Lets the user request a Voyage Planning license by sending the installation id. The action is
 * shown and enabled only when the runtime is installed and licensed for Voyage Planning but lacks
 * a valid viewer license.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.EncViewer;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using System;

namespace Chartplanner.Modules.Chartplanner
{
    internal class RequestEncViewerLicenseAction : ModuleAction
    {
        private readonly EncxDllInstaller _encxDllInstaller;

        public RequestEncViewerLicenseAction(EncxDllInstaller encxDllInstaller) : base("GlobeIcon")
        {
            _encxDllInstaller = encxDllInstaller;
            _encxDllInstaller.InstallationDone += OnInstallationDone;
        }

        public override bool IsVisible => GetIsVisible();

        public override string ToolTip => "Request Voyage Planning license";

        public override bool CanExecute => IsVisible;

        protected override void Execute()
        {
            var installationIdManager = new InstallationIdManager();
            installationIdManager.SendInstallationIdToDalmefen();
        }

        private static bool GetIsVisible()
        {
            return LicenseFactory.Manager.CurrentLicense.IsVoyagePlanningEnabled && !EncViewerLibrary.HasValidLicense() && EncViewerLibrary.IsEncxDllInstalled;
        }

        /// <summary>
        /// Refreshes once after the runtime installs, since that flips IsEncxDllInstalled and may
        /// make the action visible. The handler then unsubscribes itself, so later completions are
        /// ignored.
        /// </summary>
        private void OnInstallationDone(object sender, EventArgs e)
        {
            InvokeRefresh();
            _encxDllInstaller.InstallationDone -= OnInstallationDone;
        }
    }
}
