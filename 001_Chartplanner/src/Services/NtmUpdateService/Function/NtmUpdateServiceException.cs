namespace Chartplanner.Services.NtmUpdateService.Function
{
}
