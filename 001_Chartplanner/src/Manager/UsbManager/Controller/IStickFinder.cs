/*
 * Contract that lists the available USB drives as a list of UsbDriveInfo entries.
 */
using System.Collections.Generic;
using Chartplanner.Manager.UsbManager.Model;

namespace Chartplanner.Manager.UsbManager.Controller
{
    public interface IStickFinder
    {
        List<UsbDriveInfo> GetUsbDrives();
    }
}
