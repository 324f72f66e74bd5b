/*
 * Describes the Digital NtM module, which has a single database update action. It is enabled only
 * when the license has both the Digital NtM flag and an API key. Its status text shows the latest
 * NtM week found in sync on disk, and its health is derived from the action.
 */
using Chartplanner.NTM;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Modules.DNtm
{
    internal class DNtmModule : Module
    {
        #region Constants

        private const string NAME = "Digital NtM";
        private const string INFO = "This service provides the Notice to Mariners updates for paper charts and books. This also includes tracings, blocks, navarea’s and T&P information.";

        #endregion
        #region Constructors

        public DNtmModule() : base(NAME, INFO)
        {
            var userInteractionFactory = new UserInteractionFactory();
            IAskUser askUser = userInteractionFactory.AskUser;
            
            // Only the ask callback is needed, and no inform callback is taken from the factory.
            Actions.Add(new UpdateDatabaseAction(askUser));
        }

        #endregion
        #region Properties

        public override bool IsEnabled
        {
            get
            {
                return GetIsEnabled();
            }
        }

        public override HealthStatus HealthStatus
        {
            get
            {
                return GetHealthStatusFromActions();
            }
        }

        public override string StatusText
        {
            get
            {
                return GetStatusText();
            }
        }

        #endregion
        #region Methods

        private static bool GetIsEnabled()
        {
            return LicenseFactory.Manager.CurrentLicense.DigitalNtmModule.IsModuleEnabled && LicenseFactory.Manager.CurrentLicense.HasApiKey;
        }

        private static string GetStatusText()
        {
            // A new factory is built on each read of StatusText, so disk state is queried every
            // time.
            var ntmFactory = new NtmFactory();
            var lastAvailableNtmDb = ntmFactory.Repository.AvailableNtmWeeks.GetLastAvailableNtmYearWeekFromDiskInSync();
            // The value is split as year times 100 plus week. For example, 123405 gives year 1234
            // and week 5, shown as "Week 5/1234".
            var year = lastAvailableNtmDb / 100;
            var week = lastAvailableNtmDb - (year * 100);

            return $"Week {week}/{year}";
        }

        #endregion
    }
}
