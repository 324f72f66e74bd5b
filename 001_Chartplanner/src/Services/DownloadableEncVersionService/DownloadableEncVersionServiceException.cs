namespace Chartplanner.Services.DownloadableEncVersionService 
{
}
