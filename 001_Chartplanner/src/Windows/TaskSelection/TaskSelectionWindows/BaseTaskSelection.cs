/*
 * Template for the modal task selection dialogs: a subclass supplies the title, icon, optional
 * text and error, and its buttons, and ShowDialog builds the window and its data context, then
 * blocks until the window closes.
 */
using System.Collections.Generic;
using System.Windows;
using Chartplanner.Windows.TaskSelection;

namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    internal abstract class BaseTaskSelection
    {
        protected Window _taskSelectionWindow;

        protected abstract string Title { get; }
        protected virtual string Text => "";
        protected abstract string IconName { get; }
        protected virtual string ErrorMessage => "";
        protected virtual bool ShowError => false;
        protected abstract ICollection<TaskButtonDataContext> GetButtons(Window window);

        public virtual void ShowDialog()
        {
            _taskSelectionWindow = new TaskSelectionWindow();
            _taskSelectionWindow.DataContext = new TaskSelectionDataContext(Title, Text, IconName, ErrorMessage, ShowError, GetButtons(_taskSelectionWindow));
            _taskSelectionWindow.ShowDialog();
        }

        /// <summary>
        /// Needs a prior ShowDialog, since the window field is set there; the owner is activated
        /// first so that focus goes back to it.
        /// </summary>
        public virtual void Close()
        {
            _taskSelectionWindow.Owner?.Activate();
            _taskSelectionWindow.Close();
        }
    }
}
