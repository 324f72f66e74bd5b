namespace Chartplanner.BackgroundTasks
{
	/// <summary>
	/// Lifecycle state of a background task as reported through ITaskInfo (the one declaration;
	/// BackgroundTaskManager.2.cs, a repeat of the interfaces, stays out of the build).
	/// </summary>
	public enum BackgroundTaskStatus
	{
		Running,
		Ready,
		Error,
		Cancelled,
		Stopping,
		Paused
	}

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
