/*
 * Either asks for an update method and returns the matching getter, or updates from a file in a
 * background task.
 */
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Services.NtmUpdateService
{
    public interface INtmUpdateManager
    {
        IGetNtmUpdate AskForUpdateMethod();

        ITaskInfo UpdateFromFileInBackgroundTask(string fullNtmFilename);
    }
}
