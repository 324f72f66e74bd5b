namespace Chartplanner.BackgroundTasks
{
	public static class BackgroundTaskStatusExtensions
	{
		/// <summary>
		/// Stopping is not an end status: the task is still running until it notices the
		/// cancellation.
		/// </summary>
		public static bool IsAnEndStatus(this BackgroundTaskStatus status)
		{
			return status == BackgroundTaskStatus.Ready || status == BackgroundTaskStatus.Error || status == BackgroundTaskStatus.Cancelled;
		}
	}
}
