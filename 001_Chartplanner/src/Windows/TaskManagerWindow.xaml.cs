/*
 * Hosts the task overview as a window that keeps its data context informed: Close tells the
 * TaskManagerOverviewDataContext to DoClose and drops it, and OnClosed routes a user-closed window
 * through the same step. While the data context is set, its CanUserCloseWindow decides whether
 * closing may proceed.
 */
using Chartplanner.BackgroundTasks;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace Chartplanner.Windows
{
    public partial class TaskManagerWindow : WindowBase, ITaskManagerWindow
    {

        public TaskManagerWindow(TaskManagerOverviewDataContext dataContext , Window owner)
        {
            Owner = owner;
            InitializeComponent();
            // The data context gets a reference back to this window.
            dataContext.TaskManagerWindow = this;
            DataContext = dataContext;
        }

        public new void Show()
        {
            base.Show();
        }

        public new void ShowDialog()
        {
            Application.Current?.Dispatcher?.Invoke(() =>base.ShowDialog());
        }

        public new void Close()
        {
            // Clearing DataContext after DoClose means the call from OnClosed, or any repeat,
            // skips DoClose, so it runs once per window.
            if (DataContext != null)
            {
                ((TaskManagerOverviewDataContext)DataContext).DoClose();
                DataContext = null;
            }

            Application.Current?.Dispatcher?.Invoke(() => base.Close());
        }

        protected override void OnClosed(EventArgs e)
        {
            Close();
            base.OnClosed(e);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DataContext != null)
            {
                var canClose = ((TaskManagerOverviewDataContext) DataContext).CanUserCloseWindow;
                // Once DataContext has been cleared, closing is never cancelled.
                e.Cancel = !canClose;
            }
        }

        private void Topbar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Window.GetWindow(sender as DockPanel).DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(sender as Button)?.Close();
        }

        /// <summary>
        /// Maps the interface's Closed event onto Window.Closed.
        /// </summary>
        event EventHandler ITaskManagerWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }
    }
}
