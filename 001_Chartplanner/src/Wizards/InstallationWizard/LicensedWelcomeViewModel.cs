/*
 * Drives the welcome screen of the installation wizard. Continue runs three gate checks: the
 * connection, the license and that no user tasks are running. Only when all three pass does it
 * hide this window and show the step-presentation window as a modal dialog, and the welcome window
 * is closed afterwards either way. Each failed check tells the user why through IInformUser.
 */
using Chartplanner.ChartplannerUpdateService;
using Chartplanner.License;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.WpfUtils;
using System;
using System.Windows.Input;
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Wizards.InstallationWizard
{
    public class LicensedWelcomeViewModel : ObservableBase
    {
        private readonly ICpLogger _logger;
        private readonly IInformUser _informUser;
        private readonly IMainModel _mainModel;

        public LicensedWelcomeViewModel(ICpLogger logger, IInformUser informUser, IMainModel mainModel)
        {
            _logger = logger;
            _informUser = informUser;
            _mainModel = mainModel;
        }

        public ICommand ContinueCommand => new RelayCommand(_ => { Continue(); });
        public ICommand CloseCommand => new RelayCommand(_ => { CloseAssociatedWindow(); });
        
        public string Title { get => "Installation & Update Wizard"; }
        public string Message { get => GetMessage(); }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the checks run in this order and stop at the first
        /// failure, and the user gets at most one message. ShowDialog blocks until the presentation
        /// window closes, so CloseAssociatedWindow runs only after that.
        /// </summary>
        private void Continue()
        {
            if (VerifyConnection() && ValidateLicense() && CheckNoUserTasksInProgress(_informUser))
            {
                HideAssociatedWindow();

                var presentStepsWindow = new PresentStepsWindow(_logger, _mainModel);
                presentStepsWindow.ShowDialog();
            }

            CloseAssociatedWindow();
        }

        /// <summary>
        /// Public and takes the inform target as a parameter, so the window can run the same check
        /// with its own IInformUser. It reports through that parameter, not through the _informUser
        /// field.
        /// </summary>
        public bool CheckNoUserTasksInProgress(IInformUser informUser)
        {
            _logger.Log("Checking that no user tasks in progress");

            var backgroundTaskManager = new BackgroundTaskManagerFactory().BackgroundTaskManager;
            if (backgroundTaskManager.IsUserTaskInProgress())
            {
                var request = new InformUserRequest
                {
                    Title = "Installation Wizard",
                    Message = "Can't start the installation wizard due to currently active task",
                };

                informUser.Inform(request);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pings the update service through the endpoint configuration name given here. A false
        /// ping is turned into an exception so that it shares the catch with connection errors:
        /// both are logged and reported, and both return false.
        /// </summary>
        private bool VerifyConnection()
        {
            _logger.Log("Verifying connection");

            var client = new ChartplannerUpdateServiceClient("ChartplannerUpdateServiceHttpEndpoint");

            try
            {
                var pingResult = client.Ping();
                if (!pingResult)
                {
                    throw new Exception();
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.Log(e);

                var request = new InformUserRequest
                {
                    Title = "No connection",
                    Message = "Could not establish connection with Chartplanner update service.",
                };
                _informUser.Inform(request);
                return false;
            }
        }

        private bool ValidateLicense()
        {
            _logger.Log("Validating license");

            // A missing license and an unlicensed state are handled the same way.
            if (LicenseFactory.Manager.CurrentLicense == null || !LicenseFactory.Manager.IsLicensed)
            {
                var request = new InformUserRequest
                {
                    Title = "No valid license",
                    Message = "Could not validate current Chartplanner license.",
                };
                _informUser.Inform(request);
                return false;
            }

            return true;
        }

        private string GetMessage()
        {
            // Built on each read of Message; the doubled NewLine puts a blank line after the
            // greeting.
            return $"Welcome to the Installation & Update Wizard.{Environment.NewLine}{Environment.NewLine}" +
                $"This wizard will attempt to install and update software and datasets licensed via Dalmefen.{Environment.NewLine}" +
                $"The wizard can download several gigabytes of data, therefore, the wizard requires a good internet connection.{Environment.NewLine}" +
                $"Make sure your internet subscription allows to download several gigabytes without high costs.";
        }
    }
}
