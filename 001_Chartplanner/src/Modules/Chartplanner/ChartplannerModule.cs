/*
 * Builds the main Chartplanner module entry: the constructor registers the module's actions, and
 * each overridden property is recomputed on every read from license state, global settings and
 * those actions. The software update action is added only when Program.IsSquirrelAware is true.
 * The database update, Encx runtime install and viewer license actions are added in every case.
 * The status text joins three parts with newlines: a software update note, the catalog date and a
 * runtime note. The first and last parts can each be empty.
 */
using Chartplanner.EncViewer;
using Chartplanner.License;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using System;
using System.Reflection;

namespace Chartplanner.Modules.Chartplanner
{
    internal class ChartplannerModule : Module
    {
        #region Constants

        private const string NAME = "Chartplanner";
        private const string INFO = "";

        #endregion
        #region Constructors

        public ChartplannerModule(IMainModel mainModel) : base(NAME, INFO)
        {
            // One factory supplies the ask and inform callbacks that all the actions below share.
            var userInteractionFactory = new UserInteractionFactory();
            var askUser = userInteractionFactory.AskUser;
            var informUser = userInteractionFactory.InformUser;

            if (Program.IsSquirrelAware)
            {
                Actions.Add(new UpdateSoftwareAction(askUser, informUser));
            }

            Actions.Add(new UpdateDatabaseAction(askUser, mainModel));

            // A single installer instance goes to both the runtime install action and the license
            // request action, so both work against the same installer object.
            var encViewerDllInstaller = new EncxDllInstaller(askUser, informUser);
            Actions.Add(new InstallEncxRuntimeAction(askUser, encViewerDllInstaller));
            Actions.Add(new RequestEncViewerLicenseAction(encViewerDllInstaller));
        }

        #endregion
        #region Properties

        public override string SubTitle
        {
            get
            {
                // Returns null, not an empty string, when voyage planning is not licensed.
                return LicenseFactory.Manager.CurrentLicense.IsVoyagePlanningEnabled ? "Voyage Planning" : null;
            }
        }

        public override bool IsEnabled
        {
            get
            {
                // Always enabled, unlike the D-Bookshelf, D-Log and Digital NtM modules, which
                // check license flags.
                return true;
            }
        }

        public override HealthStatus HealthStatus
        {
            get
            {
                return GetHealthStatusFromActions();
            }
        }

        public override string StatusText
        {
            get
            {
                return GetStatusText();
            }
        }

        public override Version Version
        {
            get
            {
                // This is the entry assembly's version, meaning the running executable rather than
                // this module's own assembly. GetSoftwareUpdateStatusText compares against it.
                return Assembly.GetEntryAssembly().GetName().Version;
            }
        }

        #endregion
        #region Methods

        private string GetStatusText()
        {
            var softwareStatus = GetSoftwareUpdateStatusText();
            var catalogStatus = "Catalog date: " + ApplicationInformation.LastCatalogUpdate.ToString("yyyy-MM-dd");
            var encViewerStatus = GetEncViewerStatusText();
            
            // The three parts are always joined by newlines, so an empty software part leaves the
            // text starting with a blank line, and an empty runtime part leaves a trailing
            // newline.
            return $"{softwareStatus}{Environment.NewLine}{catalogStatus}{Environment.NewLine}{encViewerStatus}";
        }

        private string GetSoftwareUpdateStatusText()
        {
            // Null when no latest version has been recorded in global settings, and then no update
            // note is shown.
            Version latestChartplannerVersion = GlobalSettingsManager.GetSetting(s => s.LatestChartplannerVersion);

            if (latestChartplannerVersion == null)
                return string.Empty;

            // The two-line Installed/Available note appears only when the recorded version is
            // strictly higher than the running one. An equal or lower recorded version gives an
            // empty string.
            if (latestChartplannerVersion > this.Version)
                return $"Installed: {this.Version}{Environment.NewLine}Available: {latestChartplannerVersion}";

            return string.Empty;
        }

        private string GetEncViewerStatusText()
        {
            // The warning appears only when voyage planning is licensed but the Encx DLL is
            // missing. Unlicensed users never see it.
            if (EncViewerLibrary.IsEncxDllInstalled || !LicenseFactory.Manager.CurrentLicense.IsVoyagePlanningEnabled)
                return string.Empty;

            return "Voyage Planning runtime not installed";
        }

        #endregion
    }
}
