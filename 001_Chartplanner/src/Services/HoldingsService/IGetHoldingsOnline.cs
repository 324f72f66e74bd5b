/*
 * Retrieves the holdings for one publication type from the online service as a list of responses.
 */
using Chartplanner.GetHoldingsServiceReference;
using System.Collections.Generic;
using System.ServiceModel;

namespace Chartplanner.Services.HoldingsService
{
    public interface IGetHoldingsOnline
    {
        List<HoldingResponse> Get(PublicationType publicationType);
    }
}
