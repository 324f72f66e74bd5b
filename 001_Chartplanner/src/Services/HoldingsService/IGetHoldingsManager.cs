/*
 * Fetches holdings for one publication type, and by default asks about expired permits and shows a
 * completion dialog.
 */
using Chartplanner.GetHoldingsServiceReference;

namespace Chartplanner.Services.HoldingsService
{
    public interface IGetHoldingsManager
    {
        void Get(PublicationType publicationType, bool askToAddExpiredPermits = true, bool showCompleteDialog = true);
    }
}
