/*
 * Shows background task progress windows from anywhere in the app, creating each window on the UI
 * thread through the application dispatcher. A static field tracks the one window opened by
 * ShowTasks or ShowTasksForCompletion and is cleared by its Closed handler, so later calls can
 * tell whether one is open.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.ApplicationManager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Chartplanner.Windows
{
    internal class ShowTasksWindow : IShowTasksWindow
    {
        private static ITaskManagerWindow _taskManagerWindow;

        public void ShowTasks(string message)
        {
            // While a window is tracked, a further call only focuses it; the new message is not
            // shown.
            if (_taskManagerWindow != null)
            {
                _taskManagerWindow.Focus();
                return;
            }

            Application.Current?.Dispatcher?.Invoke(() => {
                var dataContext = new TaskManagerOverviewDataContext(true, message);
                _taskManagerWindow = new BackgroundTaskManagerFactory().GetTaskManagerWindow(dataContext, null);
                _taskManagerWindow.Closed += delegate { _taskManagerWindow = null; };
                Mouse.OverrideCursor = null;
                _taskManagerWindow.Show();
            });
        }

        public void ShowTasksForCompletion(string message)
        {
            // Any open window is closed first so the modal one replaces it instead of sitting
            // beside it.
            _taskManagerWindow?.Close();

            Application.Current?.Dispatcher?.Invoke(() => {
                var dataContext = new TaskManagerOverviewDataContext(true, message);
                _taskManagerWindow = new BackgroundTaskManagerFactory().GetTaskManagerWindow(dataContext, Application.Current.MainWindow);
                _taskManagerWindow.Closed += delegate { _taskManagerWindow = null; };
                Mouse.OverrideCursor = null;
                _taskManagerWindow.ShowDialog();
            });

        }

        public void ShowTasksUntilAllClosed(string message)
        {
            var btm = new BackgroundTaskManagerFactory().BackgroundTaskManager;
            // System tasks are cancelled before the check, so only work still running after
            // cancellation keeps the modal window up.
            btm.CancellAllSystemTasks();
            if (btm.WorkInProgress())
            {
                Application.Current?.Dispatcher?.Invoke(() => {
                    _taskManagerWindow?.Close();

                    var dataContext = new TaskManagerOverviewDataContext(false, message);
                    var taskManagerWindow = new BackgroundTaskManagerFactory().GetTaskManagerWindow(dataContext, Application.Current.MainWindow);
                    // The wait completes off the UI thread, so the close is marshalled back
                    // through the dispatcher; this window is kept local and never enters the
                    // static field.
                    btm.WaitForAllTasksToEnd().ContinueWith(t => {
                        Application.Current.Dispatcher.Invoke(() =>
                        taskManagerWindow.Close());
                    });
                    Mouse.OverrideCursor = null;
                    taskManagerWindow.ShowDialog();
                    Mouse.OverrideCursor = null;
                });
            }
        }
    }
}
