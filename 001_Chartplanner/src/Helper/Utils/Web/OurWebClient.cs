/*
 * A WebClient whose per-request timeout starts at a short value and switches to a longer one after
 * the first timeout, plus a download loop that retries after WebException. DownloadWithRetries
 * calls DownloadData, which builds its request through the overridden GetWebRequest. The
 * _timeoutOccurred flag set in the catch block therefore takes effect on the next attempt. The
 * retry modes behave as in DownloadRetryHelper, and a refusal throws RetryNotAllowedException
 * holding the WebException.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Dalmefen.Helpers.Utils.Exceptions;

namespace Chartplanner.Helper.Utils.Web
{
  public class OurWebClient : WebClient
  {
    private readonly int _initialTimeoutSeconds;

    private readonly int _longTimeoutSeconds;

    /// <summary>
    /// Once set it stays set for the life of this client, so later downloads with the same client
    /// also use the long timeout.
    /// </summary>
    private bool _timeoutOccurred;

    public OurWebClient(int? initialTimeoutSeconds = null, int? longTimeoutSeconds = null)
    {
      // Null arguments fall back to the DownloadTimeoutSecondsDefault and
      // DownloadTimeoutSecondsLong settings.
      _initialTimeoutSeconds = initialTimeoutSeconds ?? GlobalSettingsManager.GetSetting(s => s.DownloadTimeoutSecondsDefault);
      _longTimeoutSeconds = longTimeoutSeconds ?? GlobalSettingsManager.GetSetting(s => s.DownloadTimeoutSecondsLong);
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
      var request = base.GetWebRequest(address);
      // Converts seconds to milliseconds: an initial value of 30 gives 30000 ms, and after a
      // timeout a long value of 120 gives 120000 ms.
      request.Timeout = 1000 * (_timeoutOccurred ? _longTimeoutSeconds : _initialTimeoutSeconds);
      return request;
    }

    public byte[] DownloadWithRetries(Uri url, WebRetryMode retryMode, string contextInfoForUser,
      CancellationToken c = default(CancellationToken), PauseToken pt = default(PauseToken), IProgressReader p = null, Action<WebException> WebExceptionCallback = null)
    {
      var attempt = 0;

      while (true)
      {
        try
        {
          attempt++;
          if (attempt > 1)
          {
            new LoggingFactory().Controller.CpLogger.Log($"Download attempt {attempt} url={url}");
          }

          var result = DownloadData(url);
          if (attempt > 1)
          {
            p?.SetMessage("Recovered from download errors");
          }

          return result;
        }
        catch (WebException ex)
        {
          new LoggingFactory().Controller.CpLogger.Log($"Catched WebException; status={ex.Status} retrymode={retryMode} msg={ex.ExceptionMessagesToString()} url={url} response={ex.GetResponse()}");

          WebExceptionCallback?.Invoke(ex);

          // Only a Timeout status switches to the long value; other failures keep the current
          // timeout.
          if (ex.Status == WebExceptionStatus.Timeout)
          {
            // Logs the switch only the first time.
            if (!_timeoutOccurred)
            {
              new LoggingFactory().Controller.CpLogger.Log($"Switching download timeout from {_initialTimeoutSeconds} to {_longTimeoutSeconds} sec");
            }
            _timeoutOccurred = true;
          }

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
              if (attempt > 1)
              {
                throw new RetryNotAllowedException(ex);
              }
              break;
            default:
              // Unknown modes rethrow the original WebException.
              throw;
          }
          // Waits while paused before looping, and cancellation during or after the pause ends the
          // loop with an exception.
          pt.WaitWhilePausedAsync().Wait(c);
          c.ThrowIfCancellationRequested();
        }
      }
    }
  }

  /// <summary>
  /// Signals that retrying stopped. The typed constructors let both retry loops pass the caught
  /// exception as the inner exception.
  /// </summary>
  [Serializable]
  internal class RetryNotAllowedException : Exception
  {
    public RetryNotAllowedException(WebException ex) : base("Retry not allowed", ex)
    {
    }

    public RetryNotAllowedException(CommunicationException ex) : base("Retry not allowed", ex)
    {
    }

    public RetryNotAllowedException(Exception ex) : base("Retry not allowed", ex)
    {
    }

    public RetryNotAllowedException()
    {
    }

    public RetryNotAllowedException(string message) : base(message)
    {
    }

    public RetryNotAllowedException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
