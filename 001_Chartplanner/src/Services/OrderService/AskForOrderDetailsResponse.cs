/*
 * Holds the user's choices from the order dialog: send channel, order or quote, reference, fleet
 * manager address, publications, validity codes and the direct-to-ship flag. SendOrderManager
 * copies it field by field into a SendOrderRequest.
 */
using System.Collections.Generic;

using Chartplanner.Manager;
using Chartplanner.Model;

namespace Chartplanner.Services.OrderService
{
    public class AskForOrderDetailsResponse
    {
        public CommunicationOption CommunicationOption { get; set; }

        public OrderType OrderType { get; internal set; }
        public string OrderReference { get; internal set; }
        public string FleetManagerEmail { get;  internal set; }

        public List<Publication> Publications { get; set; }

        public string EncValidity { get; set; }
        public string ArcsValidity { get; set; }
        public string AdpValidity { get; set; }
        public bool SendDirectlyToShip { get; set; }
    }
}
