/*
 * Contract with a single Get call that returns the application version as a System.Version.
 */
using System;

namespace Chartplanner.Manager.SupportManager.Controller.Chartplanner.Functions
{
    public interface IGetChartPlannerVersion
    {
        Version Get();
    }
}
