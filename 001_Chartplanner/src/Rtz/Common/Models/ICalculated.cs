/*
 * A route's calculated schedule: its schedule elements plus optional extensions.
 */
using System.Collections.Generic;

namespace Chartplanner.Rtz.Common.Models
{
    public interface ICalculated
    {
        IEnumerable<IScheduleElement> ScheduleElements { get; set; }
        IExtensions Extensions { get; set; }
    }
}
