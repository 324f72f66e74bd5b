using System.ComponentModel.DataAnnotations;
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager
{
	/// <summary>
	/// Handles a singleton instance of <see cref="IDownloadHandler"/>.
	/// </summary>
	public class DownloadHandlerFactory : BaseFactory
	{
		/// <summary>
		/// Gets a singleton instance of <see cref="IDownloadHandler"/>.
		/// </summary>
		public IDownloadHandler DownloadHandler => ServeInstance<IDownloadHandler>(() => new DownloadHandler());
	}

	/// <summary>
	/// Represents a request to download a file from a specified URL to a local file destination.
	/// </summary>
	public class DownloadHandlerRequest
	{
		/// <summary>
		/// Gets or sets the URL of the file to download.
		/// </summary>
		[StringLength(1024, MinimumLength = 4)]
		public string url { get; set; }

		/// <summary>
		/// Gets or sets the expected length of the file to download.
		/// </summary>
		public long length { get; set; }

		/// <summary>
		/// Gets or sets the local file destination to save the downloaded file.
		/// </summary>
		[StringLength(256, MinimumLength = 4)]
		public string fileDestination { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to close the window after the download is complete.
		/// </summary>
		public bool closeWindowOnFinish { get; set; }
	}
}
