/*
 * Fetches ADP holdings through the holdings manager when the current license has an API key. The
 * call runs on a thread-pool thread, so ExecuteAsync does not block its caller while it completes.
 */
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.License;
using Chartplanner.Services.HoldingsService;
using System.Threading.Tasks;

namespace Chartplanner.Modules.Adp
{
    internal class ShowHoldingsAction : ModuleAction
    {
        public ShowHoldingsAction()
            : base("VisibilityIcon")
        {
        }

        public override string ToolTip => "Show ADP holdings";

        public override bool CanExecute => LicenseFactory.Manager.CurrentLicense.HasApiKey;

        protected override async Task ExecuteAsync()
        {
            await Task.Run(() =>
            {
                var holdingsFactory = new HoldingsFactory();
                holdingsFactory.GetHoldingsManager.Get(PublicationType.Adp, true, true);
            });
        }
    }
}
