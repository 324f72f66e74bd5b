/*
 * Contract that saves system information under a given integer identity.
 */
namespace Chartplanner.Manager.SystemInformationHelpers
{
    public interface ISaveSystemInformation
    {
        void Save(int identity);
    }
}
