/*
 * Holds the expiry date and edition of a permit for one publication and rates how close the permit
 * is to expiring.
 */
using Chartplanner.Helper.Net.Enums;
using Dalmefen.Shared.Net.DateTimeHelpers;
using System;

namespace Chartplanner.Model
{
    public class Permit
    {
        public Permit(Publication publication, DateTime expireDate, int edition)
        {
            Publication = publication;
            ExpireDate = expireDate;
            Edition = edition;
        }

        public Publication Publication { get; private set; }
        public DateTime ExpireDate { get; private set; }
        public int Edition { get; private set; }
        /// <summary>
        /// Compares against the local time now. An expiry 20 days ahead gives Moderate, 40 days
        /// ahead gives Healthy, and a past date gives Bad.
        /// </summary>
        public HealthStatus ExpireStatus
        {
            get
            {
                //The default status in healthy
                if (DateTimeUtils.ConvertToUnspecified(ExpireDate) > DateTime.Now.AddMonths(1))
                    return HealthStatus.Healthy;

                //The status timespan is one month
                if (DateTimeUtils.ConvertToUnspecified(ExpireDate) > DateTime.Now)
                    return HealthStatus.Moderate;

                //The status is expired
                return HealthStatus.Bad;
            }
        }
    }
}
