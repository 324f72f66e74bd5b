/*
 * Code-behind of a text input dialog: it centres over the main window when that window is the
 * app's MainWindow, sets the title and binds to the given view model.
 */
using System.Windows;
using Chartplanner.WpfUtils;

namespace Chartplanner.Manager.UserInteraction
{
    public partial class WindowTextInput
    {
        public WindowTextInput(string title, TextInputViewModel viewModel)
        {
            if (Application.Current?.MainWindow is MainWindow)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            InitializeComponent();

            Title = title;
            DataContext = viewModel;
        }
    }
}
