/*
 * Fetches ARCS holdings for display on the map on a thread-pool thread. It is enabled only when
 * the main model reports NtmLoaded and the license has an API key.
 */
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.License;
using Chartplanner.Model;
using Chartplanner.Services.HoldingsService;
using System.Threading.Tasks;
using PublicationType = Chartplanner.GetHoldingsServiceReference.PublicationType;

namespace Chartplanner.Modules.Arcs
{
    internal class ShowHoldingsAction : ModuleAction
    {
        private readonly IMainModel _mainModel;

        public ShowHoldingsAction(IMainModel mainModel)
            : base("VisibilityIcon")
        {
            _mainModel = mainModel;
        }

        public override string ToolTip => "View ARCS permits on map";

        public override bool CanExecute => _mainModel.NtmLoaded && LicenseFactory.Manager.CurrentLicense.HasApiKey;

        protected override async Task ExecuteAsync()
        {
            await Task.Run(() =>
            {
                var holdingsFactory = new HoldingsFactory();
                holdingsFactory.GetHoldingsManager.Get(PublicationType.Arcs, true, true);
            });
        }
    }
}
