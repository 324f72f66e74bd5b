/*
 * Imports an NTM update from the file at the given full path.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface INtmImportUpdateManager
    {
        void Import(string fullFilename);
    }
}
