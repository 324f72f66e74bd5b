/*
 * Requests e-NP holdings through a HoldingsManager on a thread pool thread. The action is runnable
 * only once NTM data is loaded and the current license has an API key.
 */
using System.Threading.Tasks;

using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.License;
using Chartplanner.Model;
using Chartplanner.Services.HoldingsService;
using PublicationType = Chartplanner.GetHoldingsServiceReference.PublicationType;

namespace Chartplanner.Modules.Enp
{
    internal class ShowHoldingsAction : ModuleAction
    {
        private readonly IMainModel _mainModel;

        public ShowHoldingsAction(IMainModel mainModel)
            : base("VisibilityIcon")
        {
            _mainModel = mainModel;
        }

        public override string ToolTip => "View e-NP permits on map";
        public override bool CanExecute => GetCanExecute();

        protected override async Task ExecuteAsync()
        {
            // Task.Run keeps the service call off the caller's thread, and the action awaits its
            // completion.
            await Task.Run(() =>
            {
                var holdingsFactory = new HoldingsFactory();
                var holdingsManager = holdingsFactory.GetHoldingsManager;

                holdingsManager.Get(PublicationType.eNP, true, true);
            });
        }

        private bool GetCanExecute()
        {
            // Both conditions are read again on every CanExecute query.
            return
                _mainModel.NtmLoaded &&
                LicenseFactory.Manager.CurrentLicense.HasApiKey;
        }
    }
}
