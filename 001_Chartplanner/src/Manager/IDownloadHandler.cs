/*
 * Starts a download described by a request, with optional progress indication.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.UserInteraction;


namespace Chartplanner.Manager
{
	public interface IDownloadHandler
	{
		void StartDownload(DownloadHandlerRequest request, IProgressIndicator progressIndicator = null);
	}
}
