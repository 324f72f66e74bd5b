/*
 * Describes the D-Bookshelf module, built around one LorlavikSoftwareDetails instance that is
 * created here and shared with the start and install actions, so all three read the same installed
 * state. The module is enabled by the license's D-Bookshelf flag. Its version is null until the
 * software is installed. Its status text combines a comparison with the recorded latest version
 * and the catalog date read from the catalog object.
 */
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.ExternalSoftware.LorlavikSoftware;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using System;

namespace Chartplanner.Modules.DBookshelf
{
    internal class DBookshelfModule : Module
    {
        #region Constants

        private const string NAME = "D-Bookshelf";
        private const string INFO = "Our digital library of maritime publications and eBooks. This includes IMO books, ITU Maritime Publications and many more.";

        #endregion
        #region Fields

        /// <summary>
        /// Shared with both actions, and every property of this module reads installed state and
        /// version through it.
        /// </summary>
        private readonly ILorlavikSoftwareDetails _dBookshelfSoftwareDetails;
        private readonly ILorlavikCatalog _dBookshelfCatalog;

        #endregion
        #region Constructors

        public DBookshelfModule() : base(NAME, INFO)
        {
            _dBookshelfSoftwareDetails = new LorlavikSoftwareDetails();
            _dBookshelfCatalog = new LorlavikCatalog();
            var userInteractionFactory = new UserInteractionFactory();
            var askUser = userInteractionFactory.AskUser;
            var informUser = userInteractionFactory.InformUser;

            this.Actions.Add(new StartAction(_dBookshelfSoftwareDetails));
            this.Actions.Add(new InstallAction(askUser, informUser, _dBookshelfSoftwareDetails));
        }

        #endregion
        #region Properties

        public override bool IsEnabled
        {
            get
            {
                return LicenseFactory.Manager.CurrentLicense.DBookshelfModule.IsModuleEnabled;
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
                return GetVersion();
            }
        }

        #endregion
        #region Methods

        private Version GetVersion()
        {
            // Null here tells GetVersionStatusText, through this.Version, that nothing is
            // installed.
            if (!_dBookshelfSoftwareDetails.IsInstalled)
                return null;

            return _dBookshelfSoftwareDetails.Version;
        }

        private string GetStatusText()
        {
            Version latestDBookshelfSwVersion = GlobalSettingsManager.GetSetting(s => s.DBookShelfSwVersion);

            // Passes the installed flag, the version from GetVersion and the latest version from
            // global settings, which may be null. The base class builds the text from these.
            string softwareStatus = GetVersionStatusText(_dBookshelfSoftwareDetails.IsInstalled, this.Version, latestDBookshelfSwVersion);

            string catalogStatus = GetCatalogStatusText();

            // The two parts are always joined by a newline, so an empty catalog part leaves a
            // trailing newline.
            return softwareStatus + Environment.NewLine + catalogStatus;
        }

        private string GetCatalogStatusText()
        {
            // Because of short-circuit evaluation, the catalog is queried only when the software
            // is installed. If it is not installed, or the Try call returns false, the catalog
            // line is empty.
            if (!_dBookshelfSoftwareDetails.IsInstalled || 
                !_dBookshelfCatalog.TryDetermineCatalogLastupdated(out var catalogLastUpdated, null))
                return string.Empty;

            // The date is formatted as four-digit year, month and day separated by dashes.
            return "Catalog date: " + catalogLastUpdated.Value.ToString("yyyy-MM-dd");
        }

        #endregion
    }
}
