/*
 * Progress sink that discards every message and percentage; the shared Instance serves callers
 * that have no progress display, such as the URL-only DatasetManagerFactory constructor.
 */
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    public class NULLProgressReporter : IProgressReader
    {
        public static NULLProgressReporter Instance = new NULLProgressReporter();
        public void SetMessage(string message)
        {
            // Do nothing
        }

        public void SetPercentageCompleted(int percentage)
        {
            // Do nothing
        }
    }
}
