/*
 * Contract for formatting the USB drive described by a UsbDriveInfo to one of the FormatEnum
 * formats.
 */
using Chartplanner.Manager.FormatManager.Enums;
using Chartplanner.Manager.UsbManager.Model;

namespace Chartplanner.Manager.FormatManager.Controllers
{
    public interface IFormatUsbStickController
    {
        void Format(FormatEnum format, UsbDriveInfo driveInfo);
    }
}
