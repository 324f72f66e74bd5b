/*
 * Checks the order service is reachable by pinging it, wrapping any failure in an exception with a
 * connection message and the original as inner exception.
 */
using System;

namespace Chartplanner.Services.OrderService
{
    public class PingOnlineOrderService: IPingOnlineOrderService
    {
        public void EnsureIsOnline()
        {
            try
            {
                new OrderFactory().GetOrderService.Ping();
            }
            catch (Exception e)
            {
                throw  new Exception("Cannot connect to the internet. Please check your connection", e);
            }
        }
    }
}
