/*
 * Recipient roles: originator, To, CC and BCC, numbered from zero.
 */
namespace Chartplanner.Helper.Utils.MAPI
{
    public enum RecipClass : uint
    {
        Orig,
        To,
        CC,
        BCC,
    }
}
