/*
 * Keeps one process-wide retry window shared by every caller. While the current time is before
 * _autoRetryPermissionUntil, RetryAllowed waits the configured delay and approves another attempt.
 * Once the window has passed it asks the user: Yes opens a new window of RetryPermissionMinutes,
 * and No sets it to null. After No, later calls refuse at once until InitializeAutoRetryPermission
 * runs again. The static constructor opens the first window, and every check runs under one lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Helper.Utils.Web
{
  public class AutoRetryPeriodManager
  {
    private static readonly object guard = new object();

    private static DateTime? _autoRetryPermissionUntil;

    static AutoRetryPeriodManager()
    {
      InitializeAutoRetryPermission();
    }

    public static void InitializeAutoRetryPermission()
    {
      _autoRetryPermissionUntil = DateTime.Now.AddMinutes(GlobalSettingsManager.GetSetting(s => s.RetryPermissionMinutes));
    }

    public static bool RetryAllowed(int attempt, string contextInfoForUser, CancellationToken c, IProgressReader p)
    {
      lock (guard)
      {
        if (_autoRetryPermissionUntil == null)
        {
          return false;
        }

        if (DateTime.Now < _autoRetryPermissionUntil.Value)
        {
          var message = $"Retrying until {_autoRetryPermissionUntil.Value:HH:mm:ss} ...";
          p?.SetMessage(message);
          // The delay runs inside the lock, so concurrent callers queue and retry one after
          // another. A setting of 2.5 seconds gives 2500 ms, and cancelling c ends the wait with
          // an exception.
          Task.Delay((int)(GlobalSettingsManager.RetryDelaySeconds * 1000)).Wait(c);
          return true;
        }

        var extraMessage = $"{contextInfoForUser} (attempt {attempt}){Environment.NewLine}{Environment.NewLine}Internet communication is failing.{Environment.NewLine}Please check your internet connection.{Environment.NewLine}Do you want to retry every {GlobalSettingsManager.RetryDelaySeconds} seconds for a maximum of {GlobalSettingsManager.GetSetting(s => s.RetryPermissionMinutes)} minutes ?";
        // The question is also asked inside the lock, so other threads wait for the answer and
        // then see either the new window or null.
        if (DialogResultEnum.Yes == new UserInteractionFactory().AskUser.QuestionForLimitedTime(TimeSpan.FromHours(1), DialogResultEnum.Yes,
              "Internet connection failed", extraMessage, false, false))
        {
          _autoRetryPermissionUntil = DateTime.Now.AddMinutes(GlobalSettingsManager.GetSetting(s =>
            s.RetryPermissionMinutes));
          var newExtraMessage = $"Retrying until {_autoRetryPermissionUntil.Value:HH:mm:ss} ...";
          p?.SetMessage(newExtraMessage);
          new LoggingFactory().Controller.CpLogger.Log(newExtraMessage);
          return true;
        }
        _autoRetryPermissionUntil = null;
        return false;
      }
    }
  }
}
