/*
 * Reports whether the permit service answers a ping; any exception thrown by the ping counts as
 * offline and returns false.
 */
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Services.PermitsService
{
    public class PingOnlinePermitService : IPingOnlinePermitService
    {
        public bool IsOnline()
        {
            var permitService = new PermitFactory().PermitService;
            try
            {
                return permitService.Ping();
            }
            catch
            {
                return false;
            }
        }
    }
}
