/*
 * Code-behind for the dynamic question window, which binds to the view model and closes as soon as
 * any of its buttons is clicked.
 */
using System;
using System.Windows;

namespace Chartplanner.Manager.UserInteraction
{
    public partial class WindowDynamicQuestion
    {
        public WindowDynamicQuestion(string title, DynamicQuestionViewModel viewModel)
        {
            // The owner is set to the main window, if there is one, before the window is shown.
            Owner = Application.Current?.MainWindow;

            InitializeComponent();
            Title = title;
            this.DataContext = viewModel;
            // Closing happens after the button's action has run, because the view model forwards
            // Clicked only after the action.
            viewModel.ButtonClicked += OnButtonClicked;
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            Close();
        }
    }
}
