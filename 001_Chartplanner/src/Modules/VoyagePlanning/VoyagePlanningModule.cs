/*
 * Describes the Voyage Planning module, which has no actions and takes its enabled state from the
 * license's voyage planning flag. IsVisible is the inverse of IsEnabled, so the entry is shown
 * only while the feature is not licensed. Once it is licensed, the Chartplanner module shows
 * "Voyage Planning" as its subtitle.
 */
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Modules.VoyagePlanning
{
    internal class VoyagePlanningModule : Module
    {
        #region Constants

        private const string NAME = "Voyage Planning";
        private const string INFO = "The Voyage Planning provides the ability to view owned ENCs inside Chartplanner.";

        #endregion
        #region Constructors

        public VoyagePlanningModule() : base(NAME, INFO)
        { }

        #endregion
        #region Properties

        public override bool IsEnabled
        {
            get
            {
                return LicenseFactory.Manager.CurrentLicense.IsVoyagePlanningEnabled;
            }
        }

        public override bool IsVisible
        {
            get
            {
                return !IsEnabled;
            }
        }

        #endregion
    }
}
