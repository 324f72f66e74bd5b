/*
 * Sets the Corrected flag of one correction and saves it.
 */
using Chartplanner.DbModel;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;

namespace Chartplanner.NTM.Repository
{
    public class SetNtmCorrectionAsCorrected
    {
        public void Set(NtmCorrection notice, bool value)
        {
            Check.Argument.IsNotNull(notice, "notice");

            // The entity is looked up again by Id in the shared context; if no row has that Id,
            // nothing is changed or saved.
            var notice2 = DatabaseConnectionManager.Entities.NtmCorrection.Find(notice.Id);
            if (notice2 != null)
            {
                notice2.Corrected = value;
                DatabaseConnectionManager.Entities.SaveChanges();
            }
        }
    }
}
