/*
 * Synchronizes the NTM outfit, taking no input and returning nothing.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface ISynchronizeNtmOutfit
    {
        void Synchronize();
    }
}
