/*
 * Combinable options passed to SendMail, with None as zero.
 */
using System;

namespace Chartplanner.Helper.Utils.MAPI
{
    [Flags]
    public enum SendMailFlags : uint
    {
        None = 0,
        LogonUI = 1,
        NewSession = 2,
        Dialog = 8
    }
}
