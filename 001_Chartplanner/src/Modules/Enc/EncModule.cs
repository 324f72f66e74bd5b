/*
 * Builds the ENC card. It takes the monitor from EncFactory and gives that same instance to the
 * download, holdings and USB export actions, so their state and the card's status text come from
 * one object. The card is enabled by the licence's AVCS/Primar flag.
 */
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.DatasetDownloaderManager;

namespace Chartplanner.Modules.Enc
{
    /// <summary>
    /// Module of the ENC datasets (AVCS or ENC subscription): download, show holdings and export,
    /// enabled by the licence's AVCS/Primar module flag.
    /// </summary>
    internal class EncModule : Module
    {
        private const string NAME = "ENC";
        private const string INFO = "Electronic navigational charts (AVCS or ENC) for the ECDIS: download the weekly datasets and export them to a USB stick or a folder.";

        private readonly IEncMonitor _encMonitor;

        public EncModule()
            : base(NAME, INFO)
        {
            _encMonitor = EncFactory.EncMonitor;
            var userInteractionFactory = new UserInteractionFactory();

            Actions.Add(new DownloadDataSetAction(userInteractionFactory.AskUser, userInteractionFactory.InformUser, _encMonitor));
            Actions.Add(new ShowHoldingsAction(_encMonitor));
            Actions.Add(new ExportDatasetToUsbAction(_encMonitor));
            // This export action is built without the monitor, unlike the other three.
            Actions.Add(new ExportDatasetToEncPathAction());
        }

        public override bool IsEnabled => LicenseFactory.Manager.CurrentLicense.AvcsPrimarModule.IsModuleEnabled;

        /// <summary>
        /// Worst health of the four actions. For example, one Bad and three Healthy gives Bad.
        /// </summary>
        public override HealthStatus HealthStatus => GetHealthStatusFromActions();

        public override string StatusText => _encMonitor.DataSetsStatusSummary;
    }
}
