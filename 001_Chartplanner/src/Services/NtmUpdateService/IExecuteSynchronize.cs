/*
 * Runs a synchronization that takes no input and returns no result.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface IExecuteSynchronize
    {
        void Execute();
    }
}
