/*
 * Describes the Port Pro card. Installation is judged only by whether the main file exists in the
 * Port Pro folder under the storage root. The version comes from the PortProVersion global
 * setting. Actions, health and status text all derive from those two facts.
 */
using System;
using System.IO;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Modules.PortPro
{
    /// <summary>
    /// Port Pro, a workbook installed as a dataset into the "Port Pro" folder of the data folder;
    /// enabled by the licence's Port Pro module.
    /// </summary>
    internal class PortProModule : Module
    {
        private const string NAME = "Port Pro";
        private const string INFO = "Port information for voyage planning.";

        public PortProModule()
            : base(NAME, INFO)
        {
            var userInteractionFactory = new UserInteractionFactory();
            Actions.Add(new InstallAction(userInteractionFactory.AskUser, userInteractionFactory.InformUser));
        }

        /// <summary>
        /// Rebuilt on every read from the current storage root.
        /// </summary>
        internal static string MainFilePath => Path.Combine(Storage.IO.StorageRootPath, Defines.FOLDER_PortPro, Defines.FILE_PortProMainFile);

        /// <summary>
        /// Hits the file system on each call, so it reflects installs and removals without any
        /// cached state.
        /// </summary>
        internal static bool IsInstalled => File.Exists(MainFilePath);

        public override bool IsEnabled => LicenseFactory.Manager.CurrentLicense.PortProModule.IsModuleEnabled;

        public override HealthStatus HealthStatus => GetHealthStatusFromActions();

        /// <summary>
        /// Installed and latest versions both come from PortProVersion. With the file present and
        /// 2.1 stored, latest &gt; installed is false, so the text is "Installed: 2.1". With the
        /// file absent, Version is null and the text is "Not installed" plus "Available: 2.1".
        /// </summary>
        public override string StatusText => GetVersionStatusText(IsInstalled, Version, GlobalSettingsManager.GetSetting(s => s.PortProVersion));

        /// <summary>
        /// Null when the file is missing, even if the setting holds a version.
        /// </summary>
        public override Version Version => IsInstalled ? GlobalSettingsManager.GetSetting(s => s.PortProVersion) : null;
    }
}
