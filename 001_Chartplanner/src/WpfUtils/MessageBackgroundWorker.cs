/*
 * BackgroundWorker with an extra string event; OnEventMessage raises it for subscribers and does
 * nothing when none are attached.
 */
using System.ComponentModel;

namespace Chartplanner.WpfUtils
{
    public class MessageBackgroundWorker : BackgroundWorker
    {
        public delegate void DelegateMessage(string message);
        public event DelegateMessage EventMessage;
        public void OnEventMessage(string message)
        {
            if (EventMessage != null)
            {
                EventMessage(message);
            }
        }
    }
}
