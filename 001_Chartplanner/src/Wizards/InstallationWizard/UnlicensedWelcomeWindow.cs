/*
 * Window for the unlicensed welcome screen; it passes the logger, user informer and main model
 * into its view model and is owned by the application's main window.
 */
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Windows;
using System.Windows;

namespace Chartplanner.Wizards.InstallationWizard
{
    public partial class UnlicensedWelcomeWindow : WindowBase
    {
        public UnlicensedWelcomeWindow(ICpLogger logger, IInformUser informUser, IMainModel mainModel)
        {
            InitializeComponent();
            DataContext = new UnlicensedWelcomeViewModel(logger, informUser, mainModel);
            Owner = Application.Current.MainWindow;
        }
    }
}
