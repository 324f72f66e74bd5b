/*
 * Rates how current the locally synced Notice to Mariners data is, as a HealthStatus. The
 * parameterless method gathers today's UTC date and the last in-sync week from disk, then
 * delegates to the overload. Because the overload takes both values as arguments, it can be called
 * with fixed inputs.
 */
using Dalmefen.Shared.Net.DateTimeHelpers;
using Chartplanner.Helper.Net.Enums;
using System;

namespace Chartplanner.Modules.DNtm
{
    public class DNtmHelper
    {
        public static HealthStatus CalculateNtmAgeHealtStatus()
        {
            var today = DateTime.UtcNow.Date;
            var ntmFactory = new NTM.NtmFactory();
            var lastInSyncWeek = ntmFactory.Repository.AvailableNtmWeeks.GetLastAvailableNtmYearWeekFromDiskInSync();

            return CalculateNtmAgeHealthStatus(today, lastInSyncWeek);
        }

        public static HealthStatus CalculateNtmAgeHealthStatus(DateTime today, int lastInSyncWeek)
        {
            var now = new YearWeek(today);
            var lastInSync = new YearWeek(lastInSyncWeek);

            // Data for the current week or any later week counts as Healthy.
            if (now <= lastInSync)
                return HealthStatus.Healthy;

            // On weekdays, a lag of one week is still Healthy and two weeks is Moderate. On
            // Saturday and Sunday, one week is already Moderate. Anything further behind is Bad in
            // both cases. For example, with the last sync in week N, a weekday in week N+2 gives
            // Moderate, and a Sunday in week N+1 gives Moderate.
            var isWeekend = today.DayOfWeek == DayOfWeek.Saturday || today.DayOfWeek == DayOfWeek.Sunday ;
            var isOneWeekTooNew = lastInSync.Add(1) == now;
            var isTwoWeeksTooNew = lastInSync.Add(2) == now;
           
            if (isWeekend)
            {
                if (isOneWeekTooNew)
                    return HealthStatus.Moderate;
                if (isTwoWeeksTooNew)
                    return HealthStatus.Bad;
                return HealthStatus.Bad;

            }
            else
            {
                if (isOneWeekTooNew)
                    return HealthStatus.Healthy;
                if (isTwoWeeksTooNew)
                    return HealthStatus.Moderate;
                return HealthStatus.Bad;
            }
        }
    }
}
