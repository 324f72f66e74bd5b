/*
 * Runs an action in a loop until it completes, retrying only after a WebException or
 * CommunicationException; any other exception escapes at once. After each failure it logs, calls
 * the optional callback, then lets the retry mode decide. A refusal throws
 * RetryNotAllowedException wrapping the failure. Before the next attempt it waits while the pause
 * token is paused and stops if cancelled.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Helper.Utils.Web
{
  public class DownloadRetryHelper
  {
    public void DoWithRetries(Action downloadAction, WebRetryMode retryMode, string contextInfoForUser, CancellationToken c = default(CancellationToken), PauseToken pt = default(PauseToken), IProgressReader p = null, Action<Exception> exceptionCallback = null)
    {
      var attempt = 0;
      while (true)
      {
        try
        {
          attempt++;
          if (attempt > 1)
          {
            new LoggingFactory().Controller.CpLogger.Log($"Download attempt {attempt} context={contextInfoForUser}");
          }

          downloadAction();
          if (attempt > 1)
          {
            p?.SetMessage("Recovered from download errors");
          }
          break;
        }
        catch (Exception ex) when ((ex is System.Net.WebException) || (ex is CommunicationException))
        {
          // The callback runs before the retry decision, so it sees every failure, including the
          // last one.
          new LoggingFactory().Controller.CpLogger.Log($"Catched {ex.GetType().Name}; retrymode={retryMode} msg={ex.ExceptionMessagesToString()} context={contextInfoForUser}");

          exceptionCallback?.Invoke(ex);

          switch (retryMode)
          {
            case WebRetryMode.AutoRetryPeriodThenAskUser:
              if (!AutoRetryPeriodManager.RetryAllowed(attempt, contextInfoForUser, c, p))
              {
                throw new RetryNotAllowedException(ex);
              }

              break;
            case WebRetryMode.AskEveryRetry:
              if (!AskEveryRetryManager.RetryAllowed(contextInfoForUser))
              {
                throw new RetryNotAllowedException(ex);
              }

              break;
            case WebRetryMode.AutoRetryPeriodOnlyOnce:
              // Allows exactly one retry: attempt 1 fails and retries, and a failure on attempt 2
              // throws.
              if (attempt > 1)
              {
                throw new RetryNotAllowedException(ex);
              }
              break;
            default:
              // Any other mode value rethrows the original exception unchanged.
              throw;
          }
          // Wait(c) throws if cancellation arrives during a pause; the check after it covers
          // cancellation when not paused.
          pt.WaitWhilePausedAsync().Wait(c);
          c.ThrowIfCancellationRequested();
        }
      }
    }
  }
}
