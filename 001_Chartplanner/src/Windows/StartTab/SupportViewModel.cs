/*
 * Backs the support window with commands for loading a license, opening the manual, sending email
 * or a diagnostics archive, starting a bundled remote-support program, and opening folders or the
 * About window. Each command property returns a new RelayCommand that forwards to a private
 * method. The methods work through factories and Process.Start and keep no state besides the main
 * model, which only the About command uses.
 */
namespace Chartplanner.Windows.StartTab
{
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using Helper.Utils;
    using License;
    using Manager;
    using Manager.SupportManager;
    using Model;
    using Storage;
    using Utils.Communication;
    using Utils.IO;
    using WpfUtils;

    internal class SupportViewModel
    {
        private readonly IMainModel _mainModel;

        public SupportViewModel(IMainModel mainModel)
        {
            _mainModel = mainModel;
        }

        /// <summary>
        ///     Load license command
        /// </summary>
        public ICommand LoadLicenseCommand => new RelayCommand(
            _ =>
            {
                LoadLicense();
            });

        public ICommand OpenManualCommand => new RelayCommand(_ =>
        {
            OpenManual();
        });

        public ICommand SendEmailCommand => new RelayCommand(_ =>
        {
            SendEmail();
        });

        public ICommand StartTeamviewerCommand => new RelayCommand(_ =>
        {
            StartTeamviewer();
        });

        public ICommand SendSupportFileCommand => new RelayCommand(_ =>
        {
            SendSupportFile();
        });

        public ICommand OpenStorageDirCommand => new RelayCommand(_ =>
        {
            OpenStorageDir();
        });

        public ICommand OpenUserConfigDirCommand => new RelayCommand(_ =>
        {
            OpenUserConfigDir();
        });

        public ICommand OpenAboutWindowCommand => new RelayCommand(_ =>
        {
            // Shown modeless with Show, so each invocation opens another About window next to the
            // support window.
            var window = new AboutWindow(_mainModel) { Owner = System.Windows.Application.Current.MainWindow };
            window.Show();
        });

        private static void LoadLicense()
        {
            // The filter restricts the dialog to files with the .cplf extension.
            var options = new OpenFileDialogRequest
            {
                Filter = "Chartplanner license file|*.cplf"
            };

            // Cancelling the dialog returns false and leaves the current license untouched.
            if (new IoFactory().Controller.OpenFileDialogController.ShowDialog(options, out string licenceFile))
            {
                try
                {
                    // Any failure while replacing the license or reading its ship name is shown in
                    // an error dialog instead of leaving the command.
                    LicenseFactory.Manager.ReplaceOwnLicenseWithContentsOf(licenceFile);
                    // Read after the replacement, so the message names the ship from the license
                    // just loaded.
                    var companyName = LicenseFactory.Manager.CurrentLicense.ShipName;

                    new UserInteractionFactory().InformUser.Inform(
                        new Manager.UserInteraction.InformUserRequest
                        {
                            Title = "Chartplanner License", Message =
                                $"Chartplanner license for {companyName} has been loaded"
                        });
                }
                catch (System.Exception ex)
                {
                    new UserInteractionFactory().Error.Show(ex);
                }
            }
        }

        private void OpenManual()
        {
            // The manual is looked up next to the executing assembly; if it is absent, nothing
            // happens and the user sees no message.
            var exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var path = exeDir + "\\ChartplannerManual.pdf";
            if (File.Exists(path))
            {
                Process.Start(path);
            }
        }

        private void SendEmail()
        {
            // Only the recipient is set here; subject and body are left unset.
            var request = new EmailRequestSend();
            request.To.Add("support@chartvendor.example");
            CommunicationFactory.GetEmailController.SendEmail(request);
        }

        private void StartTeamviewer()
        {
            var exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Starts an executable from the program directory; if the file is missing,
            // Process.Start throws and nothing here catches it.
            Process.Start(exeDir + "\\TeamViewerQS-idcqghsz92.exe");
        }

        private void SendSupportFile()
        {
            // The archive is created inside the temporary directory held by this using block, so
            // it still exists while SendEmail runs; the helper is disposed only after that call
            // returns.
            using (var tempDirInStorageRootPathHelper = new EmptyTempDirInStorageRootPathHelper())
            {
                var request = new EmailRequestSend();
                request.To.Add("support@chartvendor.example");
                // The subject carries the ship name and id from the own license, e.g. a ship named
                // A with id 7 gives "Chartplanner diagnostics A (7)".
                request.Subject =
                    $"Chartplanner diagnostics {LicenseFactory.Manager.OwnLicense.ShipName} ({LicenseFactory.Manager.OwnLicense.ShipId})";

                var supportArchiveFactory = new SupportFactory();

                var supportArchiveAndPath =
                    supportArchiveFactory.Controller.CreateDiagnosticsZipArchive.Create(tempDirInStorageRootPathHelper
                        .dirName);

                // The attachment is keyed by the file name alone, while the full path locates the
                // archive.
                request.Attachments.Add(Path.GetFileName(supportArchiveAndPath), supportArchiveAndPath);

                CommunicationFactory.GetEmailController.SendEmail(request);
            }
        }

        private void OpenStorageDir()
        {
            // Repair scripts are written into the storage root before the folder is opened, so
            // they are present when the user sees it.
            Storage.IO.CreateRepairScripts(Storage.IO.StorageRootPath);
            Process.Start(Storage.IO.StorageRootPath);
        }

        private void OpenUserConfigDir()
        {
            // The relative path is resolved against the process's current directory, so the folder
            // opened depends on where the program was started from.
            Process.Start(Path.GetFullPath("../../Dalmefen-Chartplanner-config"));
        }
    }
}
