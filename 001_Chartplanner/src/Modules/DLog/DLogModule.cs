/*
 * Describes the D-Log module, built around one DLogSoftwareDetails instance shared with its
 * install and start actions. It is enabled by the license's D-Log flag, and its version is null
 * until the software is installed. The status text is only the version comparison, with no catalog
 * line. Health is ranked across the actions here rather than through the base helper.
 */
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.ExternalSoftware.DLogSoftware;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using System;
using System.Linq;

namespace Chartplanner.Modules.DLog
{
    internal class DLogModule : Module
    {
        #region Constants

        private const string NAME = "D-Log";
        private const string INFO = "Our digital logbook service. Manage your logs easily and digitally. This includes MARPOL logbooks and many more.";

        #endregion
        #region Fields

        private readonly IDlogSoftwareDetails _dLogSoftwareDetails;

        #endregion
        #region Constructors

        public DLogModule() : base(NAME, INFO)
        {
            _dLogSoftwareDetails = new DLogSoftwareDetails();
            var userInteractionFactory = new UserInteractionFactory();
            var askUser = userInteractionFactory.AskUser;
            var informUser = userInteractionFactory.InformUser;

            // Install is registered before start, the reverse of the D-Bookshelf module.
            this.Actions.Add(new InstallAction(askUser, informUser, _dLogSoftwareDetails));
            this.Actions.Add(new StartAction(_dLogSoftwareDetails));
        }

        #endregion
        #region Properties

        public override bool IsEnabled
        {
            get
            {
                return LicenseFactory.Manager.CurrentLicense.DLogModule.IsModuleEnabled;
            }
        }

        public override HealthStatus HealthStatus
        {
            get
            {
                return GetHealthStatus();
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
                return GetVersion();
            }
        }

        #endregion
        #region Methods

        private HealthStatus GetHealthStatus()
        {
            // Sorts the actions' health values descending and takes the first, which is the
            // largest underlying enum value. The result therefore depends on how HealthStatus is
            // ordered. The constructor always adds two actions, so First always finds an element.
            return this.Actions
                .Select(a => a.HealthStatus)
                .OrderByDescending(x => x)
                .First();
        }

        private Version GetVersion()
        {
            // Null while not installed, and GetStatusText passes it on through this.Version.
            if (!_dLogSoftwareDetails.IsInstalled)
                return null;

            return _dLogSoftwareDetails.Version;
        }

        private string GetStatusText()
        {
            Version latestDLogSwVersion = GlobalSettingsManager.GetSetting(s => s.DLogSwVersion);

            // The recorded latest version may be null, and it is handed to the base method as is.
            return GetVersionStatusText(_dLogSoftwareDetails.IsInstalled, this.Version, latestDLogSwVersion);
        }

        #endregion
    }
}
