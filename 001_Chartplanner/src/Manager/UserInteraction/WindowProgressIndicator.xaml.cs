/*
 * Code-behind for the progress window, which binds to a progress data context and closes when that
 * context raises OnClose.
 */
using System;
using System.Windows;
using Chartplanner.Windows;
using Application = System.Windows.Application;

namespace Chartplanner.Manager.UserInteraction
{
    public partial class WindowProgressIndicator
    {
        public WindowProgressIndicator(IProgressIndicator dataContext)
        {
            // The window is owned and centered on the main window only when that is the
            // application's MainWindow type. Otherwise it has no owner.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow is MainWindow)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            InitializeComponent();
            this.DataContext = dataContext;
            // This subscription is how the caller of ShowProgressIndicatorWpf closes the window.
            dataContext.OnClose += DoClose;
        }

        private void DoClose(object sender, EventArgs e)
        {
            // Closing goes through the window's dispatcher, so an OnClose raised on another thread
            // still closes the window on its own UI thread.
            Dispatcher.Invoke(Close);
        }
    }
}
