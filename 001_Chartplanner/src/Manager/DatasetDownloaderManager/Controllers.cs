/*
 * Creates the dataset controllers and hands each one the shared DatasetManagerFactory. The
 * properties build their instances through ServeInstance. The default downloader asks the user
 * through UserInteractionFactory, while GetDatasetDownloaderWithProvidedAskUser lets the caller
 * supply that prompt.
 */
using Chartplanner.Manager.DatasetDownloaderManager.Controller;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    [System.Diagnostics.DebuggerStepThrough]
    public class Controllers : Helper.Utils.BaseFactory
    {
        private readonly DatasetManagerFactory factory;

        public Controllers(DatasetManagerFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Builds a new DatasetDownloader on every call without going through ServeInstance, so it
        /// never returns the instance served by the DatasetDownloader property.
        /// </summary>
        public IDatasetDownloaderController GetDatasetDownloaderWithProvidedAskUser(IAskUser askUser)
        {
            return new DatasetDownloader(new Function.DownloadDatasetUpdates(askUser, factory), factory);

        }

        /// <summary>
        /// Gets its IAskUser from a UserInteractionFactory created inside the factory lambda.
        /// </summary>
        public IDatasetDownloaderController DatasetDownloader => ServeInstance<IDatasetDownloaderController>(() => new DatasetDownloader(new Function.DownloadDatasetUpdates(new UserInteractionFactory().AskUser, factory), factory));

        public IDatasetInstallerController DatasetInstaller => ServeInstance<IDatasetInstallerController>(() => new DatasetInstallerController(factory));

        public IDatasetExtractor DatasetExtractorController => ServeInstance<IDatasetExtractor>(() => new DatasetExtractor(factory));
    }
}
