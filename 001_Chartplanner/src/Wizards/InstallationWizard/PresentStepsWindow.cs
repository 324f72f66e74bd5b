/*
 * Window for the module summary; it builds its view model from the given logger and main model and
 * is owned by the application's main window.
 */
using Chartplanner.Manager.Logmanager;
using Chartplanner.Model;
using Chartplanner.Windows;
using System.Windows;

namespace Chartplanner.Wizards.InstallationWizard
{
    public partial class PresentStepsWindow : WindowBase
    {
        public PresentStepsWindow(ICpLogger logger, IMainModel mainModel)
        {
            InitializeComponent();
            DataContext = new PresentStepsViewModel(logger, mainModel);
            Owner = Application.Current.MainWindow;
        }
    }
}
