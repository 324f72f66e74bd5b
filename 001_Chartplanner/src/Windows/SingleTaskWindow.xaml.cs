/*
 * Shows one background task in a modal window bound to its task info and waits for it in the
 * background. When the wait ends, the window closes only if the task's status is Ready. Any
 * restart check then runs on the continuation thread, regardless of that status.
 */
using System.Windows;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.ApplicationManager;
using System.Runtime.CompilerServices;

namespace Chartplanner.Windows
{
    /// <summary>
    /// Interaction logic for SingleTaskWindow.xaml
    /// </summary>
    public partial class SingleTaskWindow : WindowBase, ISingleTaskWindow
    {
        public SingleTaskWindow()
        {
            InitializeComponent();
        }

        public void ShowUntilTaskEnded(ITaskInfo task, bool onTaskEndRestartIfRequired = true)
        {
            DataContext = task;
            new BackgroundTaskManagerFactory().BackgroundTaskManager.WaitForTaskToEnd(task.Id).ContinueWith(t => {
                Application.Current?.Dispatcher?.Invoke(() => {
                        if (task.Status == BackgroundTaskStatus.Ready)
                        {
                            Close();
                        }
                    });
                
                if (onTaskEndRestartIfRequired)
                {
                    RestartManager.Instance.RestartIfRequired();
                }
            });
            // Blocks until the window closes; a status other than Ready leaves it open for the
            // user to close.
            ShowDialog();
        }
    }
}
