/*
 * Fetches an update as described by the given request.
 */
namespace Chartplanner.Services.EncUpdateService
{
    public interface IGetUpdate
    {
        void Get(GetUpdateRequest request);
    }
}
