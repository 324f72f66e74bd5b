/*
 * Error dialog that shows a message with expandable details and lets the user email a diagnostics
 * archive. Message and Details must be set before the window loads, because the load handler
 * copies them into the controls.
 */
using System.Windows;
using Chartplanner.Manager.SupportManager;
using Chartplanner.Storage;
using Chartplanner.Utils.Communication;
using Application = System.Windows.Application;

namespace Chartplanner.Manager.UserInteraction
{
    public partial class WindowError
    {
        public WindowError()
        {
            if (Application.Current != null && Application.Current.MainWindow != null &&
                Application.Current.MainWindow != this) WindowStartupLocation = WindowStartupLocation.CenterOwner;
            InitializeComponent();
            // The window ends up with no owner and centered on the screen.
            Owner = null;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public string Message { get; set; }

        public string Details { get; set; }

        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Builds an email whose subject names the assembly, its three-part version, and the ship
        /// name and id from the own license. It attaches a diagnostics zip created in a temporary
        /// folder and then sends the email. The helper is disposed once sending returns.
        /// </summary>
        private void ButtonReportErrorToDalmefenByEmailClick(object sender, RoutedEventArgs e)
        {
            using (var tempDirHelper = new EmptyTempDirInStorageRootPathHelper())
            {
                var email = new EmailRequestSend();
                email.To.Add("errors@charthelp.example");
                email.Subject = $"An error occurred in {ApplicationInformation.AssemblyName.Name}, " +
                                $"Version {ApplicationInformation.AssemblyName.Version.ToString(3)}, " +
                                $"Ship {License.LicenseFactory.Manager.OwnLicense.ShipName} " +
                                $"({License.LicenseFactory.Manager.OwnLicense.ShipId})";
                email.Note = "Please send this error report errors@charthelp.example";
                var zip = new SupportFactory
                    ().Controller.CreateDiagnosticsZipArchive.Create(tempDirHelper.dirName);
                // The attachment is keyed by the zip's file name and points to the full path of
                // the zip.
                email.Attachments.Add(System.IO.Path.GetFileName(zip), zip);
                CommunicationFactory.GetEmailController.SendEmail(email);
            }
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Copied here on load, not bound, so values changed after loading are not shown.
            textBlockMessage.Text = Message;
            ErrorDetails.Text = Details;
        }

        private void ExpanderDetails_OnExpanded(object sender, RoutedEventArgs e)
        {
            // 250 when the details are expanded, otherwise 150.
            Height = expanderDetails.IsExpanded ? 250 : 150;
        }
    }
}
