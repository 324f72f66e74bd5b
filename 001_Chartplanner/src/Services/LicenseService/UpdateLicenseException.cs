namespace Chartplanner.Services.LicenseService
{
}
