namespace Chartplanner.Services.ExportService
{
}
