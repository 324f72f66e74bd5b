/*
 * Opens a progress window without blocking and returns its data context, through which the caller
 * updates the window and closes it.
 */
using System.Windows;
using Application = System.Windows.Application;

namespace Chartplanner.Manager.UserInteraction
{
    public class ShowProgressIndicatorWpf : IShowProgressIndicator
    {
        public IProgressIndicator ShowDialog(string title, string message, int minimum = 0, int maximum = 100,
            bool showClose = true, bool showCancel = false)
        {
            // The handler is created before the window, so it is returned even when no application
            // exists and no window is shown.
            var progressIndicatorHandler =
                new ProcressIndicatorDataContext(title, message, minimum, maximum, showClose, showCancel);
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                var w = new WindowProgressIndicator(progressIndicatorHandler)
                {
                    ShowInTaskbar = false,
                    AllowsTransparency = true
                };
                // The owner is cleared while the window closes.
                w.Closing += delegate(object sender, System.ComponentModel.CancelEventArgs args)
                {
                    if (sender is Window window) window.Owner = null;
                };
                // Show rather than ShowDialog, so Invoke returns as soon as the window opens and
                // the caller goes on working.
                w.Show();
            });
            return progressIndicatorHandler;
        }
    }
}
