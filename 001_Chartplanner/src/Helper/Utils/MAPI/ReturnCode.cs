/*
 * Result codes a mail send can return, each paired with a readable Description. The numbers have
 * gaps, so every member sets its value explicitly, and two pairs of names share a value.
 */
using System.ComponentModel;

namespace Chartplanner.Helper.Utils.MAPI
{
    public enum ReturnCode : uint
    {
        [Description("The call succeeded and the message was sent.")]
        Success = 0,

        [Description("The user canceled one of the dialog boxes.")]
        UserAbort = 1,

        [Description("One or more unspecified errors occurred.")]
        Failure = 2,

        [Description("There was no default logon, and the user failed to log on successfully when the logon dialog box was displayed.")]
        LoginFailure = 3,
        /// <summary>
        /// Alias of LoginFailure, and it has no Description. Because both names hold 3,
        /// Enum.ToString and other lookups by value may give either name, so a Description looked
        /// up through that name can come back missing.
        /// </summary>
        LogonFailure = 3,

        [Description("There was insufficient memory to proceed.")]
        InsufficientMemory = 5,

        [Description("There were too many file attachments.")]
        TooManyFiles = 9,

        [Description("There were too many recipients.")]
        TooManyRecipients = 10,

        [Description("The specified attachment was not found.")]
        AttachmentNotFound = 11,

        [Description("The specified attachment could not be opened.")]
        AttachmentOpenFailure = 12,

        [Description("A recipient did not appear in the address list.")]
        UnknownRecipient = 14,

        [Description("The type of a recipient was not TO, CC, or BCC")]
        BadRecipType = 15,

        [Description("The text in the message was too large.")]
        TextTooLarge = 18,

        [Description("A recipient matched more than one of the recipient descriptor structures and a dialog box was not displayed to prompt the user for recipients and other sending options.")]
        AmbiguousRecipient = 21,
        /// <summary>
        /// Alias of AmbiguousRecipient for 21, also without a Description, so the same either-name
        /// rule applies when converting the value back to a name.
        /// </summary>
        Ambig_Recip = 21,
    }
}
