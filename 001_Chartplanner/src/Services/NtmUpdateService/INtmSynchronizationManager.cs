/*
 * The single entry point that starts NTM synchronization.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface INtmSynchronizationManager
    {
        void Synchronize();
    }
}
