/*
 * Pausing is cooperative: while paused, this holds an uncompleted TaskCompletionSource that
 * waiters await, and unpausing completes it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Chartplanner.BackgroundTasks
{
	public class PauseTokenSource
	{
		internal static readonly Task s_completedTask = Task.FromResult(true);

		private volatile TaskCompletionSource<bool> m_paused;

		public bool IsPaused
		{
			get { return m_paused != null; }
			set
			{
				if (value)
				{
					// A new source is installed only when none exists, so repeated pauses keep the
					// task that existing waiters already hold.
					Interlocked.CompareExchange(ref m_paused, new TaskCompletionSource<bool>(), null);
				}
				else
				{
					while (true)
					{
						var tcs = m_paused;
						if (tcs == null) return;
						// Retries if another thread swapped the field in between; completing the
						// removed source releases every waiter.
						if (Interlocked.CompareExchange(ref m_paused, null, tcs) == tcs)
						{
							tcs.SetResult(true);
							break;
						}
					}
				}
			}
		}

		internal Task WaitWhilePausedAsync()
		{
			var cur = m_paused;
			return cur != null ? cur.Task : s_completedTask;
		}

		public PauseToken Token => new PauseToken(this);
	}
}
