/*
 * Shows the wait cursor across the whole application from construction until Dispose, so it is
 * used as a disposable scope around long work.
 */
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Manager.UserInteraction
{
    internal class WaitMouseCursor : IWaitMouseCursor
    {
        public WaitMouseCursor()
        {
            // Runs on the dispatcher because the override cursor belongs to the UI thread. This
            // requires a running application.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var cursor = Cursors.Wait;
                Mouse.OverrideCursor = cursor;
                return cursor;
            });
        }

        public void Dispose()
        {
            // Sets the cursor back to none instead of to any earlier override. With no
            // application, nothing happens.
            Application.Current?.Dispatcher.Invoke<Cursor>(() =>
            {
                Mouse.OverrideCursor = null;
                return null;
            });
        }
    }
}
