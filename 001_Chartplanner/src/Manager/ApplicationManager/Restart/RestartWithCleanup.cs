/*
 * Restarts the WPF application: it first lets running user work finish or tells the user about the
 * restart, then cancels route-check and system background tasks, and finally, on the UI thread,
 * closes the main window and shuts down with the restart exit code. Two separate
 * BackgroundTaskManagerFactory instances are used, one for the task check and one for the tasks
 * window. The steps run strictly in this order, so cancellation of background work is requested
 * before the application starts to close.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using System;
using System.Windows;
using Chartplanner.Rtz;

namespace Chartplanner.Manager.ApplicationManager.Restart
{
    public class RestartWithCleanup:IRestartStrategy
    {
        public void Restart()
        {
            IBackgroundTaskManager backgroundTask = new BackgroundTaskManagerFactory().BackgroundTaskManager;
            var logger = new Logmanager.LoggingFactory().Controller.CpLogger;

            logger.Log("Restarting");
            // Only one notice is shown: the tasks window with the restart text when user tasks are
            // running, or otherwise the plain restart message below.
            if (backgroundTask.IsUserTaskInProgress())
            {
                logger.Log("Waiting for user tasks in progress");
                new BackgroundTaskManagerFactory().GetTasksWindow().ShowTasksUntilAllClosed($"Chartplanner will now restart.{Environment.NewLine}Please wait until these tasks have finished, or cancel the tasks.");
            }
            else
            {
                logger.Log("Informing user");
                IInformUser informUser = new UserInteractionFactory().InformUser;
                var request = new InformUserRequest()
                {
                    Title = "Chartplanner Restart",
                    Message = "Chartplanner will now restart"
                };

                informUser.Inform(request);
            }
            
            // Cancellation is requested before the UI thread is asked to shut down, whichever
            // notice was shown above.
            new MainModelFactory().MainModel.RouteCheckDispatcher.CancelOngoingTasks();
            backgroundTask.CancellAllSystemTasks();

            // These checks throw before any UI work starts, so a missing application or dispatcher
            // reaches the caller as an exception instead of being silently skipped.
            if (Application.Current == null)
            {
                throw new NullReferenceException("Cannot restart (unexpected: no Application.Current)");
            }
            if(Application.Current.Dispatcher == null)
            {
                throw new NullReferenceException("Cannot restart (unexpected: no Application.Current.Dispatcher)");
            }
            // Invoke runs the delegate synchronously on the dispatcher's thread, which WPF
            // requires for touching windows and Application properties from another thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // With explicit shutdown mode, closing the main window does not end the
                // application before Shutdown sets the exit code.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                if (Application.Current?.MainWindow == null)
                {
                    throw new NullReferenceException("Cannot restart (unexpected: no Application.Current.MainWindow)");
                }
                Application.Current.MainWindow?.Close();
                Application.Current.Shutdown(Defines.ExitCodeWhenRestartRequired);  //exit code 3 == 'app restart'
            });
        }
    }
}
