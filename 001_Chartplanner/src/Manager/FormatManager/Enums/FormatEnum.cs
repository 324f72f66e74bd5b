/*
 * The three formats a USB stick can be formatted to: ENC, AVCS or AIO.
 */
namespace Chartplanner.Manager.FormatManager.Enums
{
    public enum FormatEnum
    {
        ENC,
        AVCS,
        AIO
    }
}
