/*
 * Welcome screen for an unlicensed installation that asks the user to load a license file and then
 * moves on to the licensed welcome window. LoadLicense opens a file picker, replaces the license,
 * refreshes the unlicensed panel, tells the user which ship it is for, then calls OnLicenseLoaded.
 * OnLicenseLoaded closes this window whether or not the licensed window was shown.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.License;
using Chartplanner.License.Exceptions;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.UserControls.StartTab;
using Chartplanner.Utils.IO;
using Chartplanner.WpfUtils;
using System;
using System.Windows.Input;

namespace Chartplanner.Wizards.InstallationWizard
{
    public class UnlicensedWelcomeViewModel : ObservableBase
    {
        private readonly ICpLogger _logger;
        private readonly IInformUser _informUser;
        private readonly IMainModel _mainModel;
        public UnlicensedWelcomeViewModel(ICpLogger logger, IInformUser informUser, IMainModel mainModel)
        {
            _logger = logger;
            _informUser = informUser;
            _mainModel = mainModel;
        }
	    /// <summary>
	    /// Both commands are created anew on each read and ignore their parameter.
	    /// </summary>
	    public ICommand LoadLicenseCommand
	    {
		    get { return new RelayCommand(_ => LoadLicense()); }
	    }
	    public ICommand CloseCommand
        {
		    get { return new RelayCommand(_ => CloseAssociatedWindow()); }
	    }
        public string Title
        {
            get { return "Installation & Update Wizard"; }
        }
        public string Message
        {
            get { return GetMessage(); }
        }
        /// <summary>
        /// Nothing happens if the dialog is cancelled. Only the five listed exception types are
        /// caught and shown to the user; any other exception leaves this method.
        /// </summary>
        private void LoadLicense()
        {
            var dialogController = new IoFactory().Controller.OpenFileDialogController;
            var request = new OpenFileDialogRequest { Filter = "Chartplanner license file|*.cplf" };
            if (dialogController.ShowDialog(request, out string fileName))
            {
                try
                {
                    LicenseFactory.Manager.ReplaceOwnLicenseWithContentsOf(fileName);
                    UnlicensedPanelViewModel.UpdateLicensePanelVisibility();
                    // Read after the replace, so the message names the ship of the newly loaded
                    // license.
                    var shipName = LicenseFactory.Manager.CurrentLicense.ShipName;
                    var informUser = new UserInteractionFactory().InformUser;
                    var informUserRequest = new InformUserRequest
                    {
                        Title = "Chartplanner License",
                        Message = $"Chartplanner license for {shipName} has been loaded"
                    };
                    informUser.Inform(informUserRequest, null);
                    OnLicenseLoaded();
                }
                catch (Exception ex) when (ex is LicenseFileTooOldException ||
                                           ex is LicenseForAnotherVesselException ||
                                           ex is LicenseSigningFailureException ||
                                           ex is LicenseFileContentNotAsExpectedException ||
                                           ex is NotSupportedException)
                {
                    var errorPresenter = new UserInteractionFactory().Error;
                    errorPresenter.Show(ex);
                }
            }
        }
	    /// <summary>
	    /// The licensed window checks for running user tasks using a DontInformUser instance rather
	    /// than _informUser. If the check fails, the licensed window is not shown, but this window
	    /// is still closed.
	    /// </summary>
	    private void OnLicenseLoaded()
	    {
            var noInform = new DontInformUser();
		    var welcomeWindow = new LicensedWelcomeWindow(_logger, _informUser, _mainModel);
		    if (welcomeWindow.CheckNoUserTasksInProgress(noInform))
		    {
                // No user tasks in progress, show new Licensed Welcome Window
                HideAssociatedWindow();
			    welcomeWindow.ShowDialog();
		    }
		    CloseAssociatedWindow();
	    }
        /// <summary>
        /// The two Environment.NewLine values after the greeting leave a blank line before the
        /// license text.
        /// </summary>
        private string GetMessage()
        {
            return "Welcome to the Installation & Update Wizard." + Environment.NewLine + Environment.NewLine +
                   "This wizard requires a valid Chartplanner license." + Environment.NewLine +
                   "Please load your license file to continue.";
        }
    }
}
