/*
 * Lists removable drives that are ready, copying their name, space, label and file system into
 * UsbDriveInfo objects. The IsReady filter matters because reading size or label of a drive that
 * is not ready throws; with no such drives the list is empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Chartplanner.Manager.UsbManager.Controller
{
    class StickFinder : IStickFinder
    {
        public List<Model.UsbDriveInfo> GetUsbDrives()
        {
            return (from p in DriveInfo.GetDrives()
                where p.DriveType == DriveType.Removable && p.IsReady
                select new Model.UsbDriveInfo(p.Name,
                    p.IsReady,
                    p.AvailableFreeSpace,
                    p.TotalSize,
                    p.VolumeLabel,
                    p.DriveFormat)).ToList();
        }
    }
}
