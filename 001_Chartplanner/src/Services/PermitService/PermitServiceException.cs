namespace Chartplanner.Services.PermitService
{
}
