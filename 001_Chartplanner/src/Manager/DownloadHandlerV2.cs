using System.IO;
using System.Net;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager
{
	/// <summary>
	/// Handles a singleton instance of <see cref="IDownloadHandlerV2"/>.
	/// </summary>
	public class DownloadHandlerV2Factory : BaseFactory
	{
		/// <summary>
		/// Gets a singleton instance of <see cref="IDownloadHandlerV2"/>.
		/// </summary>
		public IDownloadHandlerV2 DownloadHandler => ServeInstance<IDownloadHandlerV2>(() => new DownloadHandlerV2());
	}

	/// <summary>
	/// The class keeps state from the last Download call in fields, so overlapping calls on the
	/// shared instance overwrite each other.
	/// </summary>
	internal class DownloadHandlerV2 : IDownloadHandlerV2
	{
		private string _url = string.Empty;
		private long _expectedLength;
		private string _fileDestination = string.Empty;
		private IProgressReader? _progressReader;
		private WebRequest? _webRequest;

		/// <summary>
		/// Downloads a file from the specified URL to the specified destination.
		/// </summary>
		/// <param name="url">The URL of the file to download.</param>
		/// <param name="expectedLength">The expected length of the file in bytes.</param>
		/// <param name="fileDestination">The destination file path.</param>
		public void Download(string url, long expectedLength, string fileDestination, IProgressReader? progressReader = null)
		{
			_progressReader = progressReader;
			_expectedLength = expectedLength;
			_url = url;
			_fileDestination = fileDestination;

			// Integer division rounds down, so files under one MiB show as 0 MB.
			_progressReader?.SetMessage($"Downloading {expectedLength / 1024 / 1024} MB");

			TransferBytes();

			_progressReader?.SetPercentageCompleted(100);
		}

		private void TransferBytes()
		{
			_webRequest = WebRequest.Create(_url);
			WebResponse webResponse = _webRequest.GetResponse();
			using (FileStream fileStream = File.Create(_fileDestination))
			using (Stream responseStream = webResponse.GetResponseStream())
			{
				int chunkSize;
				byte[] buffer = new byte[4096];
				_progressReader?.SetPercentageCompleted(0);

				// The final read returns 0, and that loop still writes nothing and reports
				// progress once more before ending.
				do
				{
					chunkSize = responseStream.Read(buffer, 0, buffer.Length);
					fileStream.Write(buffer, 0, chunkSize);
					// An expected length of 0 makes this integer division throw.
					_progressReader?.SetPercentageCompleted((int)(100 * fileStream.Position / _expectedLength));
				} while (chunkSize > 0);
			}

			// The size is checked after the streams are closed, so the length on disk is final.
			long receivedLength = new FileInfo(_fileDestination).Length;
			if (receivedLength != _expectedLength)
			{
				throw new InvalidDataException(
					$"Download error; received {receivedLength} bytes instead of {_expectedLength}");
			}

		}
	}
}
