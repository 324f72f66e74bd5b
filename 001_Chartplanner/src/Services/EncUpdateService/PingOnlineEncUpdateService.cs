/*
 * Reports whether the nautical data service answers a ping. Any exception thrown by the call is
 * turned into false.
 */
namespace Chartplanner.Services.EncUpdateService
{
    public class PingOnlineEncUpdateService : IPingOnlineEncUpdateService
    {
        public bool IsOnline()
        {
            // The client is created outside the try, so only a failure in Ping itself is caught.
            var naticalDataService = new EncUpdateFactory().Functions.NauticalDataService;
            try
            {
                return naticalDataService.Ping();
            }
            catch
            {
                return false;
            }
        }
    }
}
