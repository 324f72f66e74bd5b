/*
 * Wraps the list of schedules of an RTZ 1.2 route for XmlSerializer, writing each one as a
 * schedule element, and exposes it through the version-neutral ISchedules interface.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_2.Models;

[XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
public class Schedules : ISchedules
{
    [XmlElement("schedule")]
    public List<Schedule>? ScheduleList { get; set; }

    [XmlElement("extensions")]
    public Extensions? Extensions { get; set; }

    // Explicit interface implementations for version-agnostic access
    IEnumerable<ISchedule>? ISchedules.ScheduleList 
    { 
        get => ScheduleList?.Cast<ISchedule>(); 
        // ToList copies the items at once, so an item that is not a Schedule throws
        // InvalidCastException during the set.
        set => ScheduleList = value?.Cast<Schedule>().ToList(); 
    }

    IExtensions? ISchedules.Extensions 
    { 
        get => Extensions; 
        set => Extensions = (Extensions?)value; 
    }

    public Schedules()
    {
        ScheduleList = new List<Schedule>();
    }
}
