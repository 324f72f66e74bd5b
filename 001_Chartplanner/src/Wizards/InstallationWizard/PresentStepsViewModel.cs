/*
 * Lists the modules the current license covers and, when the user continues, hands over to the
 * step-execution window. Message is rebuilt from the license on every read. Continue hides this
 * window, starts the steps on a background task, blocks in the modal step window, then closes this
 * window once that dialog returns.
 */
using Chartplanner.License;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Model;
using Chartplanner.WpfUtils;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Chartplanner.Wizards.InstallationWizard
{
    public class PresentStepsViewModel : ObservableBase
    {
        private readonly ICpLogger _logger;
        private readonly IMainModel _mainModel;
        public PresentStepsViewModel(ICpLogger logger, IMainModel mainModel)
        {
            _logger = logger;
            _mainModel = mainModel;
        }
        /// <summary>
        /// A new command is created on each read; it ignores its parameter and runs Continue.
        /// </summary>
        public ICommand ContinueCommand
        {
            get { return new RelayCommand(_ => Continue()); }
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
        /// Order matters here: this window is hidden before the step window appears, StartAsync is
        /// queued on the thread pool before ShowDialog blocks the caller, and the final close runs
        /// only after the step window is dismissed.
        /// </summary>
        private void Continue()
        {
            var wizardWindow = new ExecuteStepsWindow(_logger, _mainModel);
            HideAssociatedWindow();
            Task.Run(() => wizardWindow.StartAsync());
            wizardWindow.ShowDialog();
            CloseAssociatedWindow();
        }
        /// <summary>
        /// Chartplanner is always listed, and each other module line is added only when its license
        /// flag is enabled. For example, with only e-NP and Port Pro enabled the list has three
        /// bullets: Chartplanner, Admiralty e-NP Reader and Port Pro.
        /// </summary>
        private string GetMessage()
        {
            var license = LicenseFactory.Manager.CurrentLicense;
            var message = new StringBuilder();
            message.AppendLine("Based on you Chartplanner license the following modules will be installed and/or updated:");
            message.AppendLine("");
            message.AppendLine("• Chartplanner");
            if (license.AdpModule.IsModuleEnabled)
            {
                message.AppendLine("• Admiralty Digital Publications");
            }
            if (license.EnpModule.IsModuleEnabled)
            {
                message.AppendLine("• Admiralty e-NP Reader");
            }
            if (license.DigitalNtmModule.IsModuleEnabled)
            {
                message.AppendLine("• Digital Notice to Mariners");
            }
            if (license.AvcsPrimarModule.IsModuleEnabled)
            {
                message.AppendLine("• Electronic Nautical Charts");
            }
            if (license.PortProModule.IsModuleEnabled)
            {
                message.AppendLine("• Port Pro");
            }
            message.AppendLine("");
            message.AppendLine("The wizard will guide you through all the steps required, but installation is not a fully autonomous process.");
            message.AppendLine("Your assistance may be required for various installations.");
            return message.ToString();
        }
    }
}
