/*
 * Downloads a URL of known length to a destination file.
 */
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Manager
{
	public interface IDownloadHandlerV2
	{
		void Download(string url, long length, string fileDestination, IProgressReader progressReader = null);
	}
}
