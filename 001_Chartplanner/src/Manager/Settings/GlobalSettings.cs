/*
 * Holds the application-wide settings that GlobalSettingsManager reads from and writes to a JSON
 * file. Each initializer is the value used when the file, or a property in it, is missing.
 */
using System;

namespace Chartplanner.Manager.Settings
{
    public sealed class GlobalSettings
    {
        public bool NtmOutfitMaster { get; set; } = true;
        public bool DistributorChartplanner { get; set; }
        public string EmailDalmefenOnline { get; set; } = "online@vendor.example";
        public bool DoPerformanceDebugging { get; set; }
        public string ChartplannerUpdateUrl { get; set; } = "https://releases.vendor.example/ChartplannerReleases";
        public Version? LatestChartplannerVersion { get; set; }
        public Version? AdpSwVersion { get; set; }
        public Version? DBookShelfSwVersion { get; set; }
        public Version? DLogSwVersion { get; set; }
        public Version? EnpSwVersion { get; set; }
        public Version? EnpPublicationsVersion { get; set; }
        public Version? PortProVersion { get; set; }
        public string? EncExportPath { get; set; }
        /// <summary>
        /// 21600 seconds is six hours.
        /// </summary>
        public int DatasetCheckerWaitTimeInSeconds { get; set; } = 21600;
        /// <summary>
        /// GlobalSettingsManager.Migrate replaces the deprecated service address with this default.
        /// </summary>
        public string DatemadirectWcfRestService { get; set; } = Defines.DefaultDatemadirectWcfRestService;
        public string UnlicencedCatalogUpdateAvcs { get; set; }
            = "https://files.vendor.example/Chartplanner/CpCatalogAvcs.cpupdate";
        public string UnlicencedCatalogUpdateEnc { get; set; }
            = "https://files.vendor.example/Chartplanner/CpCatalogPrimar.cpupdate";
        /// <summary>
        /// This is the stored value only. GlobalSettingsManager.RetryDelaySeconds caps it at 5 on
        /// read, so this default of 10 comes back as 5.
        /// </summary>
        public int RetryDelaySeconds { get; set; } = 10;
        public int RetryPermissionMinutes { get; set; } = 10;
        public int DownloadTimeoutSecondsDefault { get; set; } = 30;
        public int DownloadTimeoutSecondsLong { get; set; } = 90;
        public int NumberOfParallelTasksForDownload { get; set; } = 7;
        /// <summary>
        /// Migrate rewrites a stored value of 70 to this default of 11. The download limit above is
        /// a separate setting.
        /// </summary>
        public int MaxNumOfParallelTasksForDiskAccess { get; set; } = 11;
        public int MaxWaitSecondsForSquirrelLock { get; set; } = 15;
        public string UserSettingTheme { get; set; } = "Light";
        public int AdpMaxWaitInSecondsForAdpIsInstalled { get; set; } = 20;

        /// <summary>
        /// In ways the (data) performance can be improved by allowing a
        /// background process to check whether the dataset has been changed.
        /// Wen the background process detects a change, the (new) data is loaded.
        /// </summary>
        public bool AutoUpdateEncData { get; set; } = false;

        /// <summary>
        /// Defaults to empty rather than null, unlike the nullable string properties above.
        /// </summary>
        public string FleetManagerEmail { get; set; } = string.Empty;
        public bool Enc4SatcacheImportDone { get; set; }
    }
}
