/*
 * Groups the ARCS actions for viewing holdings, downloading permits and opening the download page,
 * and enables the module from the current license's ARCS flag.
 */
using Chartplanner.License;
using Chartplanner.Model;

namespace Chartplanner.Modules.Arcs
{
    internal class ArcsModule : Module
    {
        private const string NAME = "ARCS";
        private const string INFO = "ARCS";

        public ArcsModule(IMainModel mainModel)
            : base(NAME, INFO)
        {
            Actions.Add(new ShowHoldingsAction(mainModel));
            Actions.Add(new DownloadAction());
            Actions.Add(new OpenDownloadPageAction());
        }

        public override bool IsEnabled => LicenseFactory.Manager.CurrentLicense.ArcsModule.IsModuleEnabled;
    }
}
