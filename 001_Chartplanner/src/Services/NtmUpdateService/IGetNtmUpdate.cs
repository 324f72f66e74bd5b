/*
 * Gets an NTM update and returns a task-info handle for following it.
 */
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Services.NtmUpdateService
{
    public interface IGetNtmUpdate
    {
        ITaskInfo Get();
    }
}
