/*
 * Reports whether the NtM update service can be reached: the Ping result is returned as is, and
 * any exception, such as a network failure, becomes false.
 */
using Chartplanner.Manager;

namespace Chartplanner.Services.NtmUpdateService
{
    public class PingOnlineNtmUpdateService : IPingOnlineNtmUpdateService
    {
        public bool IsOnline()
        {
            var service = new NtmUpdateServiceFactory().NtmUpdateService;

            try
            {
                return service.Ping();
            }
            catch
            {
                return false;
            }
        }
    }
}
