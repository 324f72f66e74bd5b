/*
 * Contract for checking a USB stick against a format, a volume label and the total size on the
 * stick.
 */
using Chartplanner.Manager.FormatManager.Enums;

namespace Chartplanner.Manager.FormatManager.Functions
{
    public interface IPrecheckUsb
    {
        void Precheck(FormatEnum format, string volumeLabel, long totalSizeOnUsb);
    }
}
