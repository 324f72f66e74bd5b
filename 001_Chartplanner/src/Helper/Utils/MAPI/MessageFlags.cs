/*
 * Bit flags for a message's state; the values can be combined.
 */
using System;

namespace Chartplanner.Helper.Utils.MAPI
{
    [Flags]
    public enum MessageFlags : uint
    {
        Unread = 1,
        ReceiptRequested = 2,
        Sent = 4
    }
}
