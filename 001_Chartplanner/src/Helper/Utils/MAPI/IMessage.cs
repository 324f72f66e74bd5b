/*
 * A mail message to fill and send. Set its subject, text, type and flags, add attachments and
 * recipients, then call SendMail, which returns a ReturnCode. Dispose the message after use.
 */
using System;


namespace Chartplanner.Helper.Utils.MAPI
{
    public interface IMessage : IDisposable
    {
        MessageFlags Flags { get; set; }

        string MessageType { get; set; }

        string NoteText { get; set; }

        string Subject { get; set; }

        void AddFile(string fileName, string pathName);

        void AddRecipient(RecipClass recipClass, string name, string address);

        ReturnCode SendMail(UIntPtr uiParam, SendMailFlags flags);
    }
}
