/*
 * Value struct of public fields that holds one set of application diagnostics: versions,
 * installation and storage paths, user config and catalog type, as returned by
 * IChartplannerDiagnosticsController.
 */
using System;

namespace Chartplanner.Manager.SupportManager
{
    public struct ChartplannerDiagnostics
    {
        public Version ChartplannerVersion;

        public string DatabaseVersion;

        public int NtmDatabaseVersion;

        public int NtmFileVersion;

        public string InstallationPath;

        public string StoragePath;

        public string UserConfig;

        public string CatalogType;
    }
}
