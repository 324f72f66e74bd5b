/*
 * Maps a format type to the volume label the format writes: AVCS and ENC share one label, AIO has
 * another, and any other value throws ArgumentException.
 */
using System;
using Chartplanner.Manager.FormatManager.Enums;

namespace Chartplanner.Manager.FormatManager.Functions
{
    public class GetVolumeLabel : IGetVolumeLabel
    {
        public string Get(FormatEnum format)
        {
            switch (format)
            {
                case FormatEnum.AVCS:
                case FormatEnum.ENC:
                    return "M01X01";
                case FormatEnum.AIO:
                    return "V01X01";
                default:
                    throw new ArgumentException();
            }

        }
    }
}
