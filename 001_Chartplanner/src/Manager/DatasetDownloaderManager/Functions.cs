/*
 * Service locator for the dataset functions, each built through ServeInstance from the inherited
 * BaseFactory. Most functions receive the same DatasetManagerFactory and reach each other through
 * its Functions property; CleanExportDrive, for example, is called from both export functions this
 * way. Functions derived from FunBase, such as CleanExportDrive, run OnPauseCancel when
 * constructed, so building them blocks while paused and throws if cancelled. Paths come from the
 * factory's BasePath: GetPathTo is rooted there, and the lock directory is Defines.DatasetLockPath
 * under it.
 */
using Chartplanner.Manager.DatasetDownloaderManager.Function;
using System.IO;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    [System.Diagnostics.DebuggerStepThrough]
    internal class Functions : Helper.Utils.BaseFactory
    {
        private readonly DatasetManagerFactory _factory;

        public Functions(DatasetManagerFactory factory)
        {
            _factory = factory;
        }

        public IStringCompressor StringCompressor => ServeInstance<IStringCompressor>(() => new StringCompressor());
        public IGetDatasetIdFromDirectory GetDatasetIdFromDirectory => ServeInstance<IGetDatasetIdFromDirectory>(() => new GetDatasetIdFromDirectory());
        public ICopyDataset CopyDataset => ServeInstance<ICopyDataset>(() => new CopyDataset(_factory));
        /// <summary>
        /// All DatasetLockHelper locks live in this one directory, so every process that should
        /// coordinate must resolve the same BasePath.
        /// </summary>
        public IDatasetLockHelper DatasetLockHelper => ServeInstance<IDatasetLockHelper>(() => new DatasetLockHelper(Path.Combine(_factory.BasePath, Defines.DatasetLockPath)));
        public IRemoveTempCache RemoveTempCache => ServeInstance<IRemoveTempCache>(() => new RemoveTempCache(_factory));
        public IDownloadFile DownloadFileIndexFile => ServeInstance<IDownloadFile>(() => new DownloadFile(_factory));
        public IGetMissingAndChangedFiles GetMissingAndChangedFiles => ServeInstance<IGetMissingAndChangedFiles>(() => new GetMissingAndChangedFiles(_factory));
        public IMergeDataset MergeUpdate => ServeInstance<IMergeDataset>(() => new MergeUpdate(_factory));
        public IUrlBuilder UrlBuilder => ServeInstance<IUrlBuilder>(() => new UrlBuilder(_factory));
        /// <summary>
        /// GetPathTo gets only the base path, not the factory.
        /// </summary>
        public IGetPathTo GetPathTo => ServeInstance<IGetPathTo>(() => new GetPathTo(_factory.BasePath));
        /// <summary>
        /// The name DownloadIndexes serves a DataSubscriptionFunction, which the export functions
        /// use to parse completed index files.
        /// </summary>
        public IDataSubscriptionFunction DownloadIndexes => ServeInstance<IDataSubscriptionFunction>(() => new DataSubscriptionFunction(_factory));
        public IExtractDataset ExtractDataset => ServeInstance<IExtractDataset>(() => new ExtractDataset(_factory));
        public IInstallDataset InstallDataset => ServeInstance<IInstallDataset>(() => new InstallDataset(_factory));
        /// <summary>
        /// Enc4SatCacheFinder and StringCompressor are built without the factory, so they have no
        /// pause or cancel checks.
        /// </summary>
        public IWtfEnc4SatCacheFinder WtfEnc4SatCacheFinder => ServeInstance<IWtfEnc4SatCacheFinder>(() => new Enc4SatCacheFinder());
        public IGetCachedDatesetYearWeek GetCachedYearWeek => ServeInstance<IGetCachedDatesetYearWeek>(() => new GetChachedDatesetYearWeek(_factory));
        public IImportDataset ImportDataset => ServeInstance<IImportDataset>(() => new ImportDataset(_factory));
        public IExportDatasetToDrive ExportDataSetToDrive => ServeInstance<IExportDatasetToDrive>(() => new ExportDatasetToDrive(_factory));
        public IExportDataSetToPath ExportDataSetToPath => ServeInstance<IExportDataSetToPath>(() => new ExportDataSetToPath(_factory));
        public IFileListBuilder FileListBuilder => ServeInstance<IFileListBuilder>(() => new FileListBuilder(_factory));
        public ICleanExportDrive CleanExportDrive => ServeInstance<ICleanExportDrive>(() => new CleanExportDrive(_factory));
        public IReportDatasetEventAtShip ReportDatasetEventAtShip => ServeInstance<IReportDatasetEventAtShip>(() => new ReportDatasetEventAtShip(_factory));
    }
}
