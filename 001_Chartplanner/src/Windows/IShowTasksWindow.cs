/*
 * Contracts for the task windows: listing tasks under a message, showing one background task until
 * it ends, and a task manager window with show, dialog, close, focus and a Closed event.
 */
namespace Chartplanner.Windows
{
    public interface IShowTasksWindow
    {
        void ShowTasks(string message);

        void ShowTasksForCompletion(string message);

        void ShowTasksUntilAllClosed(string message);
    }

    public interface ISingleTaskWindow
    {
        void ShowUntilTaskEnded(BackgroundTasks.ITaskInfo task, bool onTaskEndRestartIfRequired = true);
    }

    public interface ITaskManagerWindow
    {
        void Show();
        void ShowDialog();
        void Close();
        bool Focus();
        event System.EventHandler Closed;
    }
}
