/*
 * Hosts the execution view model in a window owned by the application's main window. The
 * constructor creates the view model and makes it the DataContext, StartAsync forwards to the view
 * model's StartAsync, and closing the window disposes the view model.
 */
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Windows;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.Wizards.InstallationWizard
{
    /// <summary>
    /// Interaction logic for ExecuteStepsWindow.xaml
    /// </summary>
    public partial class ExecuteStepsWindow : WindowBase
    {
        private readonly ExecuteStepsViewModel _viewModel;

        public ExecuteStepsWindow(ICpLogger logger, IMainModel mainModel)
        {
            InitializeComponent();

            _viewModel = new ExecuteStepsViewModel(logger, mainModel);
            DataContext = _viewModel;
            Owner = Application.Current.MainWindow;
        }

        public async Task StartAsync()
        {
            await _viewModel.StartAsync();
        }

        /// <summary>
        /// Disposal goes through DataContext, so it happens only if that is still an
        /// ExecuteStepsViewModel.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if(DataContext is ExecuteStepsViewModel vm)
            {
                vm.Dispose();
            }
            base.OnClosed(e);
        }
    }
}
