/*
 * A route's manually entered schedule: its schedule elements plus optional extensions.
 */
using System.Collections.Generic;

namespace Chartplanner.Rtz.Common.Models
{
    public interface IManual
    {
        IEnumerable<IScheduleElement> ScheduleElements { get; set; }
        IExtensions Extensions { get; set; }
    }
}
