/*
 * Hands a fixed ARCS download page address to Process.Start, which opens it through the shell; the
 * action is enabled only when the license has an API key.
 */
using Chartplanner.License;

namespace Chartplanner.Modules.Arcs
{
    internal class OpenDownloadPageAction : ModuleAction
    {
        public OpenDownloadPageAction()
            : base("LanguageIcon")
        {
        }

        public override string ToolTip => "Open ARCS CD Download website";

        public override bool CanExecute => LicenseFactory.Manager.CurrentLicense.HasApiKey;

        protected override void Execute()
        {
            System.Diagnostics.Process.Start("https://www.downloads.example/Download.aspx?path=Products%5cARCS");
        }
    }
}
