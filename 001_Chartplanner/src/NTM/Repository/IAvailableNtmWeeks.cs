/*
 * Contract for Ntm week availability: the latest year-week as an int from the database or from
 * disk, the list of in-sync weeks, and a reset call.
 */
using System.Collections.Generic;

namespace Chartplanner.NTM.Repository
{
    public interface IAvailableNtmWeeks
    {
        int GetLastAvailableNtmCorrectionYearWeekFromDb();

        int GetLastAvailableNtmYearWeekFromDiskInSync();

        List<NtmWeekDataContext> GetListOfInSyncWeeks();

        void ResetAvailableWeeks();
    }
}
