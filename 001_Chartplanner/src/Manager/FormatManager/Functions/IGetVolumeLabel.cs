/*
 * Contract that maps a FormatEnum value to a volume label string.
 */
using Chartplanner.Manager.FormatManager.Enums;

namespace Chartplanner.Manager.FormatManager.Functions
{
    public interface IGetVolumeLabel
    {
        string Get(FormatEnum format);
    }
}
