/*
 * Hands out the shared task manager and the task windows through ServeInstance.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.Windows;

namespace Chartplanner.BackgroundTasks
{
	public class BackgroundTaskManagerFactory : BaseFactory
	{
		public IBackgroundTaskManager BackgroundTaskManager => ServeInstance(() => defaultSingleton);

		/// <summary>
		/// Static, so every factory instance offers the same manager and therefore the same task
		/// list.
		/// </summary>
		static readonly IBackgroundTaskManager defaultSingleton = new BackgroundTaskManager();

		public ITaskManagerWindow GetTaskManagerWindow(TaskManagerOverviewDataContext datacontext, System.Windows.Window owner)
		{
			return ServeInstance(() => new TaskManagerWindow(datacontext, owner));
		}

		public IShowTasksWindow GetTasksWindow()
		{
			return ServeInstance(() => new ShowTasksWindow());
		}

		public ISingleTaskWindow GetSingleTaskWindow()
		{
			// The window is owned by the application's main window when there is one, and is
			// unowned otherwise.
			return ServeInstance(() => new SingleTaskWindow { Owner = System.Windows.Application.Current?.MainWindow });
		}
	}
}
