/*
 * Holds everything a sender needs for one order: channel, order or quote, reference, fleet manager
 * address, publications, validity codes as strings and the direct-to-ship flag.
 */
using System.Collections.Generic;

using Chartplanner.Manager;
using Chartplanner.Model;

namespace Chartplanner.Services.OrderService
{
    public class SendOrderRequest
    {
        public CommunicationOption CommunicationOption { get; set; }

        public OrderType OrderType { get; set; }
        public string OrderReference { get; set; }
        public string FleetManagerEmail { get; set; }

        public List<Publication> Publications { get; set; }

        public string EncValidity { get; set; }
        public string ArcsValidity { get; set; }
        public string AdpValidity { get; set; }

        public bool SendDirectlyToShip { get; set; }
    }
}
