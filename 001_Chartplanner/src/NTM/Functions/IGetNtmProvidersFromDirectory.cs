/*
 * Contract that reads the Ntm providers for a YearWeek into a string-to-string dictionary.
 */
using System.Collections.Generic;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM.Functions
{
    public interface IGetNtmProvidersFromDirectory
    {
        Dictionary<string, string> Get(YearWeek yearWeek);
    }
}
