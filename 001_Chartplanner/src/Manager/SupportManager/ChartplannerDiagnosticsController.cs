/*
 * Gathers the Chartplanner version, the catalog and NtM update state, the key folders and the
 * catalog type into one ChartplannerDiagnostics object.
 */
using Chartplanner.Manager.SupportManager.Controller.Chartplanner.Functions;

namespace Chartplanner.Manager.SupportManager
{
    public class ChartplannerDiagnosticsController : IChartplannerDiagnosticsController
    {
        public ChartplannerDiagnostics Get()
        {
            IUpdateInfoFunctions updateInfo = new UpdateInfoFunctions();
            IDirectoryUsageFunctions directories = new DirectoryUsageFunctions();
            // Each call builds new function objects and reads every value again, so the result is
            // a fresh snapshot, and any read that fails throws out of Get.
            return new ChartplannerDiagnostics
            {
                ChartplannerVersion = new GetChartPlannerVersion().Get(),
                DatabaseVersion = updateInfo.GetDatabaseVersion(),
                NtmDatabaseVersion = updateInfo.GetNtmDatabaseVersion(),
                NtmFileVersion = updateInfo.GetNtmFileVersion(),
                InstallationPath = directories.GetInstallationDir(),
                StoragePath = directories.GetStoragePath(),
                UserConfig = directories.GetUserSettingsPath(),
                CatalogType = new GetCatalogType().Get()
            };
        }
    }
}
