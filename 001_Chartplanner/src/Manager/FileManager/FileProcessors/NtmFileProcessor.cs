/*
 * Hands a notice-to-mariners file to the notice update manager, which processes it as a background
 * task.
 */
using Chartplanner.Services.NtmUpdateService;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    class NtmFileProcessor : IFileProcessor
    {
        public void ProcessFile(string path)
        {
            new NtmUpdateServiceFactory().NtmUpdateManager.UpdateFromFileInBackgroundTask(path);
        }
    }
}
