namespace Chartplanner.Helper.Utils.Web
{
    /// <summary>
    /// How web calls react to failure, from failing at once to asking the user each time.
    /// </summary>
    public enum WebRetryMode
    {
        NoRetry, // fail also for incorrect urls
        AskEveryRetry,
        AutoRetryPeriodThenAskUser,
        AutoRetryPeriodOnlyOnce,
    }
}
