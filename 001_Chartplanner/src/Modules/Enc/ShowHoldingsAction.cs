/*
 * Shows the chart holdings on the map for the publication type associated with the monitor's
 * subscription. The action is enabled only when the license has an API key. It runs through the
 * asynchronous execute path rather than Execute.
 */
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Services.HoldingsService;
using System;
using System.Threading.Tasks;

namespace Chartplanner.Modules.Enc
{
    internal class ShowHoldingsAction : ModuleAction
    {
        private readonly IEncMonitor _encMonitor;

        public ShowHoldingsAction(IEncMonitor encMonitor) : base("VisibilityIcon")
        {
            _encMonitor = encMonitor;
        }

        public override string ToolTip
        {
            get
            {
                return "View holdings on map";
            }
        }

        public override bool CanExecute
        {
            get
            {
                return LicenseFactory.Manager.CurrentLicense.HasApiKey;
            }
        }

        protected override async Task ExecuteAsync()
        {
            // The holdings call runs on a thread-pool thread through Task.Run, and ExecuteAsync
            // awaits its completion.
            await Task.Run(() =>
            {
                var holdingsFactory = new HoldingsFactory();
                // A new holdings factory is created on each run, and the publication type is
                // derived from the subscription type at call time.
                holdingsFactory.GetHoldingsManager.Get(_encMonitor.SubscriptionType.AssociatedPublicationType(), true, true);
            });
        }
    }
}
