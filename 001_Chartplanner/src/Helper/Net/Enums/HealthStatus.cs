/*
 * Four health levels: None, then Healthy, Moderate and Bad.
 */
namespace Chartplanner.Helper.Net.Enums
{
    public enum HealthStatus
    {
        None,
        Healthy,
        Moderate,
        Bad
    }
}
