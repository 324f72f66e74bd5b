/*
 * Asks the user, on every failure, whether to retry a failed internet operation, and returns true
 * only for a Yes answer.
 */
using System;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Helper.Utils.Web
{
  public class AskEveryRetryManager
  {
    public static bool RetryAllowed(string contextInfoForUser)
    {
      // The caller's context text heads the message, followed by a blank line; a one-minute limit
      // and Yes are passed with the question.
      return (DialogResultEnum.Yes == new UserInteractionFactory().AskUser.QuestionForLimitedTime(
               TimeSpan.FromMinutes(1), DialogResultEnum.Yes,
               "Internet connection failed",
               $"{contextInfoForUser}{Environment.NewLine}{Environment.NewLine}Internet communication is failing.{Environment.NewLine}Do you want to retry?",
               false, false
             ));
    }
  }
}
