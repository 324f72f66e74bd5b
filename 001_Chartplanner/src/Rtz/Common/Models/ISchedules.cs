/*
 * Holds a route's list of schedules and its extensions.
 */
using System.Collections.Generic;

namespace Chartplanner.Rtz.Common.Models
{
    public interface ISchedules
    {
        IEnumerable<ISchedule> ScheduleList { get; set; }
        IExtensions Extensions { get; set; }
    }
}
