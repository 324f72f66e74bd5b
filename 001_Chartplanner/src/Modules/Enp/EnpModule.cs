/*
 * Defines the e-NP module and builds its four actions. InstallAction, StartAction and Version
 * share one IEnpSoftwareDetails. Enablement comes from the current license and health from the
 * actions. Version is null when the software is not installed. StatusText combines the install
 * flag, that version and the version held in global settings.
 */
using Chartplanner.ExternalSoftware.EnpSoftware;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using System;

namespace Chartplanner.Modules.Enp
{
    internal class EnpModule : Module
    {
        private const string NAME = "e-NP";
        private const string INFO = "The digital service for Nautical Pilots by the UKHO.";
        private readonly IEnpSoftwareDetails _enpSoftwareDetails;

        public EnpModule(IMainModel mainModel)
            : base(NAME, INFO)
        {
            _enpSoftwareDetails = new EnpSoftwareDetails();

            // The two dataset-installing actions receive the same askUser and informUser pair.
            IAskUser askUser = new UserInteractionFactory().AskUser;
            IInformUser informUser = new UserInteractionFactory().InformUser;

            Actions.Add(new ShowHoldingsAction(mainModel));
            Actions.Add(new InstallAction(askUser, informUser, _enpSoftwareDetails));
            Actions.Add(new StartAction(_enpSoftwareDetails));
            Actions.Add(new DownloadPublicationsAction(askUser, informUser));
        }

        public override bool IsEnabled => LicenseFactory.Manager.CurrentLicense.EnpModule.IsModuleEnabled;

        public override HealthStatus HealthStatus => GetHealthStatusFromActions();

        public override string StatusText => GetVersionStatusText(_enpSoftwareDetails.IsInstalled, Version, GlobalSettingsManager.GetSetting<Version>(s => s.EnpSwVersion));

        public override Version Version => GetVersion();

        /// <summary>
        /// Returns null before reading the details' Version when the software is not installed.
        /// </summary>
        private Version GetVersion()
        {
            if (!_enpSoftwareDetails.IsInstalled)
            {
                return null;
            }

            return _enpSoftwareDetails.Version;
        }
    }
}
