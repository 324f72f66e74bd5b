/*
 * Installs a dataset; startHidden defaults to true.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Controller
{
    public interface IDatasetInstallerController
    {
        void Install(string dataset, bool startHidden = true);
    }
}
