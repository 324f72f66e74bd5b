/*
 * Holds a settable static email controller, set to an EmailController by the static constructor
 * before first use; the setter allows another implementation to replace it.
 */
using System.Windows;

namespace Chartplanner.Utils.Communication
{
    using Chartplanner.Utils.Communication.Controllers;

    public static class CommunicationFactory
    {
        static CommunicationFactory()
        {
             GetEmailController = new EmailController();
        }
         
        public static IEmailController GetEmailController { get; set; }
    }
}
