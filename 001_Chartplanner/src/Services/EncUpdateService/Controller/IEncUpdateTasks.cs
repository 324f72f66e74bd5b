namespace Chartplanner.Services.EncUpdateService.Controller
{
}
