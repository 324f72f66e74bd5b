/*
 * Contract that produces a ChartplannerDiagnostics value in a single call.
 */
namespace Chartplanner.Manager.SupportManager
{
    public interface IChartplannerDiagnosticsController
    {
        ChartplannerDiagnostics Get();
    }
}
