/*
 * Launches the installed e-NP executable from the path given by IEnpSoftwareDetails.
 */
using System.Diagnostics;
using System.IO;

using Chartplanner.ExternalSoftware.EnpSoftware;

namespace Chartplanner.Modules.Enp
{
    internal class StartAction : ModuleAction
    {
        private readonly IEnpSoftwareDetails _enpSoftwareDetails;

        public StartAction(IEnpSoftwareDetails enpSoftwareDetails)
            : base("ApplicationOpenIcon")
        {
            _enpSoftwareDetails = enpSoftwareDetails;
        }

        public override string ToolTip => "Start e-NP Software";
        /// <summary>
        /// Visibility and availability are checked separately, so an installed entry with an empty
        /// path is shown but cannot run.
        /// </summary>
        public override bool CanExecute => !string.IsNullOrEmpty(_enpSoftwareDetails.Path);
        public override bool IsVisible => _enpSoftwareDetails.IsInstalled;

        protected override void Execute()
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = _enpSoftwareDetails.Path,
                WorkingDirectory = Path.GetDirectoryName(_enpSoftwareDetails.Path)
            });
        }
    }
}
