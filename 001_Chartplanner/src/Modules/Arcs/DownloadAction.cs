/*
 * Requests ARCS permits from the permit manager when the license has an API key. The call runs
 * synchronously on the thread that executes the action and passes null as its second argument.
 */
using Chartplanner.License;
using Chartplanner.PermitServiceReference;
using Chartplanner.Services.PermitsService;

namespace Chartplanner.Modules.Arcs
{
    internal class DownloadAction : ModuleAction
    {
        public DownloadAction()
            : base("SaveIcon")
        {
        }

        public override string ToolTip => "Download ARCS permits";

        public override bool CanExecute => LicenseFactory.Manager.CurrentLicense.HasApiKey;

        protected override void Execute()
        {
            var permitFactory = new PermitFactory();
            permitFactory.GetPermitManager.Get(PermitType.Arcs, null);
        }
    }
}
