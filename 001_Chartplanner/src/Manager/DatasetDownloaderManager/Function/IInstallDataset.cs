/*
 * Installs a dataset, with an option to start it hidden.
 */
using Chartplanner.Manager.DatasetDownloaderManager.Controller;


namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IInstallDataset
    {
        void Install(string dataset, bool startHidden);
    }
}
