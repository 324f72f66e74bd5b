/*
 * Holds a snapshot of a drive's name, readiness, space, label and file system taken at
 * construction; setters are private, so values stay fixed afterwards.
 */
namespace Chartplanner.Manager.UsbManager.Model
{
    public class UsbDriveInfo
    {
        public UsbDriveInfo(string name, bool isReady, long availableFreeSpace, long totalSize, string volumeLabel, string driveFormat)
        {
            Name = name;
            IsReady = isReady;
            AvailableFreeSpace = availableFreeSpace;
            TotalSize = totalSize;
            VolumeLabel = volumeLabel;
            DriveFormat = driveFormat;
        }

        public string Name { get; private set; }

        public string VolumeLabel { get; private set; }

        public bool IsReady { get; private set; }

        public long AvailableFreeSpace { get; private set; }

        public long TotalSize { get; private set; }

        /// <summary>
        /// Integer division floors to whole GiB: 15.9 GiB gives 15.
        /// </summary>
        public long TotalSizeGB => TotalSize / 1024 / 1024 / 1024;

        public string DriveFormat { get; private set; }
    }
}
