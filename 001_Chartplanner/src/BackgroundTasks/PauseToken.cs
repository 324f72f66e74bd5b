/*
 * Read-only handle on a PauseTokenSource for task actions; the default token has no source, never
 * reports paused and never waits.
 */
using System.Threading.Tasks;

namespace Chartplanner.BackgroundTasks
{
	public readonly struct PauseToken
	{
		readonly PauseTokenSource m_source;

		public static PauseToken None => default(PauseToken);
		public PauseToken(PauseTokenSource src) => m_source = src;
		public bool IsPaused => m_source != null && m_source.IsPaused;
		public Task WaitWhilePausedAsync() => IsPaused ? m_source.WaitWhilePausedAsync() : PauseTokenSource.s_completedTask;
	}
}
