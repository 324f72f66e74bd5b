using System;
using System.Configuration;
using System.IO;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.NTM;

namespace Chartplanner.Manager.SupportManager.Controller.Chartplanner.Functions
{
    internal class GetChartPlannerVersion : IGetChartPlannerVersion
    {
        public Version Get() => ApplicationInformation.AssemblyName.Version;
    }

    internal class GetCatalogType : IGetCatalogType
    {
        public string Get() => new EncCatalogTypeFactory().EncCatalogType.Get;
    }

    internal class DirectoryUsageFunctions : IDirectoryUsageFunctions
    {
        public string GetStoragePath() => Storage.IO.StorageRootPath;

        public string GetInstallationDir() => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The folder of the per-user settings file (user.config).
        /// </summary>
        public string GetUserSettingsPath() => Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
    }

    /// <summary>
    /// How far the catalog and the NtM are updated: the catalog date, and the last NtM week
    /// (yyyyww) in the database and on disk.
    /// </summary>
    internal class UpdateInfoFunctions : IUpdateInfoFunctions
    {
        public string GetDatabaseVersion() => ApplicationInformation.LastCatalogUpdate.ToString("yyyy-MM-dd");

        public int GetNtmDatabaseVersion() => new NtmFactory().Repository.AvailableNtmWeeks.GetLastAvailableNtmCorrectionYearWeekFromDb();

        public int GetNtmFileVersion() => new NtmFactory().Repository.AvailableNtmWeeks.GetLastAvailableNtmYearWeekFromDiskInSync();
    }
}
