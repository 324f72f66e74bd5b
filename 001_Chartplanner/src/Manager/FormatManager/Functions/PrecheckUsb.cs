/*
 * Validates a volume label and the drive size before formatting, throwing on the first rule that
 * fails.
 */
using System;
using Chartplanner.Manager.FormatManager.Enums;

namespace Chartplanner.Manager.FormatManager.Functions
{
    public class PrecheckUsb : IPrecheckUsb
    {
        public void Precheck(FormatEnum format, string volumeLabel, long totalSizeOnUsb)
        {
            if (volumeLabel.Length > 10)
            {
                throw new ArgumentException("The driveLabel cannot be longer than 10 chars.");
            }

            // Integer division floors to whole GiB: a 7.9 GiB stick counts as 7 and meets the 7
            // GiB minimum, while 32.9 GiB counts as 32 and passes the upper check.
            var sizeInGb = totalSizeOnUsb / 1024 / 1024 / 1024;
            if (sizeInGb > 32)
            {
                throw new Exception("The USBDrive should be less than 32GB in size.");
            }

            // Formats other than AIO, AVCS and ENC get only the label check and the upper size
            // check.
            if (format == FormatEnum.AIO && sizeInGb < 1)
            {
                throw new Exception("The USBDrive does not have enough storage size. The size of the drive should at least be 1GB.");
            }

            // AVCS and ENC both need at least 7 whole GiB; AIO needs at least 1.
            if (format == FormatEnum.AVCS && sizeInGb < 7
                || format == FormatEnum.ENC && sizeInGb < 7)
            {
                throw new Exception($"The USBDrive does not have enough storage size. The size of the drive should at least be {7} GB.");
            }
        } 
    }
}
