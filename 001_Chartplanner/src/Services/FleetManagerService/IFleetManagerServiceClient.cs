/*
 * Fleet manager client: lists the ships, checks that the service is reachable and fetches
 * impersonation details for a ship id.
 */
using System.Collections.Generic;

namespace Chartplanner.Services.FleetManagerService
{
    public interface IFleetManagerServiceClient
    {
        List<ShipInfo> GetShips();
        bool IsOnline();
        ImpersonationDetails GetImpersionationDetails(int shipId);

    }
}
