/*
 * Carries the order options from the order window to its listener. AskForOrderDetailsWpf maps each
 * property onto AskForOrderDetailsResponse, with SelectedUpdateMethod becoming CommunicationOption
 * and Orderreference becoming OrderReference.
 */
using System.Collections.Generic;
using Chartplanner.Manager;
using Chartplanner.Model;

namespace Chartplanner.Services.OrderService
{
    public class OrderOptionsSelectedEventArgs : System.EventArgs
    {
        public string Orderreference { get; set; }
        public string FleetManagerEmail { get; set; }
        public OrderType OrderType { get; set; }
        public CommunicationOption SelectedUpdateMethod { get; set; }
        public List<Publication> Publications { get; set; }
        public string EncValidity { get; set; }
        public string ArcsValidity { get; set; }
        public string AdpValidity { get; set; }
        public bool SendDirectlyToShip { get; set; }
    }
}
