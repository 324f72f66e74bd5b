/*
 * Window for the licensed welcome screen, bound to a LicensedWelcomeViewModel that it creates and
 * owned by the application's main window.
 */
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Windows;
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.Wizards.InstallationWizard
{
    public partial class LicensedWelcomeWindow : WindowBase
    {
        private readonly LicensedWelcomeViewModel _viewModel;

        public LicensedWelcomeWindow(ICpLogger logger, IInformUser informUser, IMainModel mainModel)
        {
            InitializeComponent();

            _viewModel = new LicensedWelcomeViewModel(logger, informUser, mainModel);
            DataContext = _viewModel;
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Exposes the view model's user-task check so code holding the window can run the same
        /// check with its own IInformUser.
        /// </summary>
        public bool CheckNoUserTasksInProgress(IInformUser informUser) => _viewModel.CheckNoUserTasksInProgress(informUser);
    }
}
