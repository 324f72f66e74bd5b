/*
 * Contract giving the permit storage directory and a full file name chosen by permit type and ship
 * id.
 */
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Manager.FileManager.PermitFileManager.PermitFileFactory
{
    public interface IGetPermitStorage
    {
        string GetDirectory();
        string GetFullFileName(PermitType permitType, int shipId);
    }
}
