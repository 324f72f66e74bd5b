/*
 * Entry point that takes a request to update ENC data.
 */
namespace Chartplanner.Services.EncUpdateService.Controller
{
    public interface IEncUpdateManager
    {
        void RequestUpdate(RequestUpdateRequest request);
    }
}
