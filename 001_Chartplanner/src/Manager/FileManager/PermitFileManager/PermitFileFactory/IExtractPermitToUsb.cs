/*
 * Contract for extracting a ship's permit for a dataset to a destination path.
 */
namespace Chartplanner.Manager.FileManager.PermitFileManager.PermitFileFactory
{
    public interface IExtractPermitToUsb
    {
        void Extract(int shipId, string dataset, string destinationPath);
    }
}
