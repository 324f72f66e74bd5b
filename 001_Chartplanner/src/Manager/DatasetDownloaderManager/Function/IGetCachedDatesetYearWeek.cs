/*
 * Returns the YearWeek of a cached dataset.
 */
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IGetCachedDatesetYearWeek
    {
        YearWeek GetYearWeek(string dataset);
    }
}
