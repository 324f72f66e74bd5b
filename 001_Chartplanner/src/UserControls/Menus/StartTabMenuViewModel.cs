/*
 * Commands for the start tab: open a support window, show background tasks, collect compliance
 * documents and start an installation wizard chosen by license state. The compliance command runs
 * on a worker task. It refreshes the subscribed-services document into its folder and warns if
 * that fails but carries on. It adds an ADP certificate when one is available, then copies the
 * folder's files to a temp folder and opens that folder. The CanExecute predicates enable the
 * compliance command only with an API key and the wizard only while impersonation is inactive.
 */
using System.Windows.Input;
using Chartplanner.Helper.Net;
using Chartplanner.Model;
using Chartplanner.WpfUtils;

namespace Chartplanner.UserControls.Menus
{
    internal class StartTabMenuViewModel : ObservableBase
    {
        private readonly IMainModel _mainModel;

        public StartTabMenuViewModel(IMainModel mainModel)
        {
            _mainModel = mainModel;
        }

        public ICommand OpenSupportWindowCommand => new RelayCommand(_ =>
        {
            // The window is owned by the main window, and ShowDialog blocks until the user closes
            // it.
            Windows.StartTab.SupportWindow supportWindow = new Windows.StartTab.SupportWindow(_mainModel)
            { Owner = System.Windows.Application.Current.MainWindow };
            supportWindow.ShowDialog();
        });

        public ICommand OpenTaskManagerWindowCommand => new RelayCommand(_ =>
        {
            new BackgroundTasks.BackgroundTaskManagerFactory().GetTasksWindow().ShowTasks("");
        });

        public ICommand DownloadComplianceDoc => new RelayCommand(_ => ExecuteDownloadSubscribedServicesCommand(), _ => License.LicenseFactory.Manager.CurrentLicense.HasApiKey);

        public ICommand OpenInstallationWizardCommand => new RelayCommand(_ => OpenInstallationWizard(), _ => !License.LicenseFactory.Manager.IsImpersonationActive);

        private void ExecuteDownloadSubscribedServicesCommand()
        {
            // The work runs on the thread pool, so the download and copy do not block the UI and
            // the command returns at once.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    string subscribedServicesFolder = new Services.HoldingsService.HoldingsFactory().GetSubscribedServicesOverviewManager.GetSubscribedServicesFolder;
                    // A failed download only informs the user; the steps below still run on
                    // whatever is already in the folder.
                    if (!new Services.HoldingsService.HoldingsFactory().GetSubscribedServicesOverviewManager.Get(subscribedServicesFolder))
                    {
                        Manager.UserInteraction.IInformUser informUser = new Manager.UserInteractionFactory().InformUser;
                        informUser.Inform(new Manager.UserInteraction.InformUserRequest
                        {
                            Title = "Unable to download",
                            Message = "Unable to download the most recent Subscribed Services document. A copy of the last downloaded document will be shown, if available."
                        }, null);
                    }

                    ExternalSoftware.AdpSdkManager.AdpSdkHelper asdkh = new ExternalSoftware.AdpSdkManager.AdpSdkHelper();
                    // If asdk is installed and the user is activated
                    if (asdkh.GetAdpAppVersion() != null && asdkh.IsAdpActivated())
                    {
                        // The certificate is saved into the subscribed-services folder before the
                        // copy, so it is included among the copied files.
                        asdkh.SaveAdpCertificate(subscribedServicesFolder);
                    }

                    // This resolves to a folder under the user's temp path, e.g.
                    // %TEMP%\Chartplanner\Compliance.
                    string copyFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Chartplanner", "Compliance");
                    CopyComplianceDocuments(subscribedServicesFolder, copyFolder);
                    // Passing a folder path makes the shell open it in a file browser window.
                    System.Diagnostics.Process.Start(copyFolder);
                }
                catch (System.Exception e)
                {
                    new Manager.UserInteractionFactory().Error.Show(e);
                }
            });
        }

        /// <summary>
        /// The destination is deleted and recreated on every run, so files left from an earlier run
        /// disappear. Only top-level files are copied; subfolders of the source are skipped. A
        /// missing source makes GetFiles throw after the destination has already been emptied.
        /// </summary>
        private void CopyComplianceDocuments(string fromLocation, string toLocation)
        {
            if (System.IO.Directory.Exists(toLocation))
                System.IO.Directory.Delete(toLocation, true);

            System.IO.Directory.CreateDirectory(toLocation);

            foreach (string filePath in System.IO.Directory.GetFiles(fromLocation))
            {
                string fileName = System.IO.Path.GetFileName(filePath);
                string destFile = System.IO.Path.Combine(toLocation, fileName);
                System.IO.File.Copy(filePath, destFile, overwrite: true);
            }
        }

        private void OpenInstallationWizard()
        {
            Manager.Logmanager.ICpLogger logger = new Manager.Logmanager.LoggingFactory().Controller.CpLogger;
            Manager.UserInteraction.IInformUser informUser = new Manager.UserInteractionFactory().InformUser;
            try
            {
                // A null license or an unlicensed state opens the unlicensed welcome window.
                if (License.LicenseFactory.Manager.CurrentLicense == null || !License.LicenseFactory.Manager.IsLicensed)
                {
                    Wizards.InstallationWizard.UnlicensedWelcomeWindow installationWizardUnlicensedWindow = new Wizards.InstallationWizard.UnlicensedWelcomeWindow(logger, informUser, _mainModel);
                    installationWizardUnlicensedWindow.ShowDialog();
                }
                else
                {
                    var installationWizard = new Wizards.InstallationWizard.LicensedWelcomeWindow(logger, informUser, _mainModel);
                    // The licensed wizard opens only when the check reports no user tasks in
                    // progress; otherwise nothing more is shown here.
                    if (installationWizard.CheckNoUserTasksInProgress(informUser))
                    {
                        installationWizard.ShowDialog();
                    }
                }
            }
            catch (System.Exception e)
            {
                // Failures are logged first and then shown to the user.
                logger.Log("Failed to start installation wizard: " + e.ExceptionToString());
                new Manager.UserInteractionFactory().Error.Show(e);
            }
        }
    }
}
