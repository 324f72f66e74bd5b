/*
 * Drives the license panel: it exposes whether license information should show and a command that
 * loads a license file. Loading asks for a .cplf file, replaces the current license, tells the
 * user which ship it is for, then opens the licensed welcome window if no user task is in
 * progress. A static event lets outside code make every instance re-read the license state.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.License;
using Chartplanner.License.Exceptions;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Utils.IO;
using Chartplanner.Wizards.InstallationWizard;
using Chartplanner.WpfUtils;
using System;
using System.Windows.Input;

namespace Chartplanner.UserControls.StartTab
{
    internal class UnlicensedPanelViewModel : ObservableBase
    {
        public UnlicensedPanelViewModel()
        {
            // Each instance joins the static event, so one UpdateLicensePanelVisibility call
            // refreshes all of them.
            LicensePanelVisibilityChanged += OnLicensePanelVisibilityChanged;
        }

        private static event EventHandler? LicensePanelVisibilityChanged;

        public static void UpdateLicensePanelVisibility()
        {
            LicensePanelVisibilityChanged?.Invoke(null, EventArgs.Empty);
        }

        private void OnLicensePanelVisibilityChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(ShowLicenseInfoPanel));
        }

        /// <summary>
        /// Read live from the license manager on each access; the change notifications are what
        /// prompt bindings to read it again.
        /// </summary>
        public bool ShowLicenseInfoPanel => LicenseFactory.Manager.IsLicensed || LicenseFactory.Manager.IsImpersonationActive;

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand LoadLicenseCommand => new RelayCommand(_ => LoadLicense());

        private void LoadLicense()
        {
            IOpenFileDialogController openFileDialogController = new IoFactory().Controller.OpenFileDialogController;
            OpenFileDialogRequest request = new OpenFileDialogRequest
                                            {
                                                Filter = "Chartplanner license file|*.cplf"
                                            };

            // A cancelled dialog ends here with no change.
            if (!openFileDialogController.ShowDialog(request, out string? path))
            {
                return;
            }

            try
            {
                // Only the listed license and format exceptions are shown to the user; any other
                // exception propagates out of the command.
                LicenseFactory.Manager.ReplaceOwnLicenseWithContentsOf(path!);

                string shipName = LicenseFactory.Manager.CurrentLicense.ShipName;
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                                                               {
                                                                   Title = "Chartplanner License",
                                                                   Message = "Chartplanner license for " + shipName + " has been loaded"
                                                               });
                OnLicenseLoaded();
            }
            catch (Exception ex) when (ex is LicenseFileTooOldException or LicenseForAnotherVesselException or LicenseSigningFailureException
                                                    or LicenseFileContentNotAsExpectedException or NotSupportedException)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
        }

        private void OnLicenseLoaded()
        {
            // Only this instance is notified here, not the others sharing the static event.
            RaisePropertyChanged(nameof(ShowLicenseInfoPanel));

            ICpLogger logger = new LoggingFactory().Controller.CpLogger;
            IInformUser informUser = new UserInteractionFactory().InformUser;
            DontInformUser noUserTaskInProgressError = new DontInformUser();
            IMainModel mainModel = new MainModelFactory().MainModel;
            LicensedWelcomeWindow window = new LicensedWelcomeWindow(logger, informUser, mainModel);

            // The welcome window is shown modally only when this check passes; otherwise the
            // license stays loaded but no window opens.
            if (window.CheckNoUserTasksInProgress(noUserTaskInProgressError))
            {
                window.ShowDialog();
            }
        }
    }
}
