/*
 * Adapter passed to a task's action for reporting progress; each call writes straight into that
 * task's info, which records message changes and raises notifications.
 */
namespace Chartplanner.BackgroundTasks
{
	public interface IProgressReader
	{
		void SetPercentageCompleted(int percentage);
		void SetMessage(string message);
	}

	public class BackgroundTaskProgressReader : IProgressReader
	{
		private readonly BackgroundTaskInfo _info;

		public BackgroundTaskProgressReader(BackgroundTaskInfo info)
		{
			_info = info;
		}

		public void SetPercentageCompleted(int percentage)
		{
			_info.PercentageCompleted = percentage;
		}

		public void SetMessage(string message)
		{
			_info.ProgressMessage = message;
		}
	}
}
