/*
 * Sends one email described by the request object.
 */
namespace Chartplanner.Utils.Communication
{
    public interface IEmailController
    {
        void SendEmail(EmailRequestSend emailRequestSend);
    }
}
