/*
 * Passes an update file path to ProcessDbUpdateManager, which updates the database from that file
 * in a background task.
 */
using Chartplanner.Manager.CatalogManager.Controller;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    class CpUpdateFileProcessor : IFileProcessor
    {
        public void ProcessFile(string path)
        {
            new ProcessDbUpdateManager().UpdateFromFileInBackgroundTask(path);
        }
}
}
