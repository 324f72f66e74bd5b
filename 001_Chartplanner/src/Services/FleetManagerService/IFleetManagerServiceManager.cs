/*
 * Manager-level access to the fleet's ships and to impersonation details for each ship id.
 */
using System.Collections.Generic;

namespace Chartplanner.Services.FleetManagerService
{
    public interface IFleetManagerServiceManager
    {
        List<ShipInfo> GetShips();
        ImpersonationDetails GetImpersonationDetails(int shipId);
    }
}
