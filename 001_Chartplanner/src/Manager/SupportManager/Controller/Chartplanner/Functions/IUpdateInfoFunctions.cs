/*
 * Contract that returns the database version as a string and the two Ntm versions as integers.
 */
namespace Chartplanner.Manager.SupportManager.Controller.Chartplanner.Functions
{
    public interface IUpdateInfoFunctions
    {
        string GetDatabaseVersion();

        int GetNtmDatabaseVersion();

        int GetNtmFileVersion();
    }
}
