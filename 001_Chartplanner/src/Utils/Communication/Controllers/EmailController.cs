/*
 * Sends an email request through a MAPI message. It copies subject and body, adds every To address
 * as a recipient, adds every attachment, and then sends with the dialog flag. Any result other
 * than success or a user abort shows the user a notice that no mail was sent.
 */
namespace Chartplanner.Utils.Communication.Controllers
{
    using System;

    using Chartplanner.Manager;
    using Chartplanner.Manager.UserInteraction;
    using Chartplanner.Helper.Utils.MAPI;

    using Utils;

    internal class EmailController : IEmailController
    {
        public void SendEmail(EmailRequestSend emailRequestSend)
        {
            using (var message = new MapiFactory().NewMessage)
            {
                message.Subject = emailRequestSend.Subject;
                message.NoteText = emailRequestSend.Note;
                foreach (var to in emailRequestSend.To)
                {
                    message.AddRecipient(RecipClass.To, to, null);
                }
                foreach (var attachment in emailRequestSend.Attachments)
                {
                    // Each attachment's key and value are passed to AddFile in that order.
                    message.AddFile(attachment.Key, attachment.Value);
                }
                // UIntPtr.Zero passes no parent window handle. The Dialog flag lets the mail
                // client show its compose window, and cancelling there yields UserAbort, which is
                // not reported.
                ReturnCode retVal = message.SendMail(UIntPtr.Zero, SendMailFlags.Dialog);
                if (retVal != ReturnCode.Success && retVal != ReturnCode.UserAbort)
                {
                    var request = new InformUserRequest
                    {
                        Title = "No mail message was sent",
                        Message = "Chartplanner could not send the mail message. This could be because there is no mail client installed."
                    };
                    new UserInteractionFactory().InformUser.Inform(request, null);
                }
            }
        }
    }
}
