/*
 * Holds a route's RTZ 1.0 schedules, written as repeated schedule elements plus optional
 * extensions; the list starts empty.
 */
using Chartplanner.Rtz.Common.Models;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_0.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
    public class Schedules : ISchedules
    {
        [XmlElement("schedule")]
        public List<Schedule>? ScheduleList { get; set; }

        /// <summary>
        /// The setter copies into a new list, and any item that is not a Schedule makes ToList
        /// throw InvalidCastException.
        /// </summary>
        IEnumerable<ISchedule>? ISchedules.ScheduleList { get => ScheduleList?.Cast<ISchedule>(); set => ScheduleList = value?.Cast<Schedule>().ToList(); }

        [XmlElement("extensions")]
        public Extensions? Extensions { get; set; }
        IExtensions? ISchedules.Extensions { get => Extensions; set => Extensions = (Extensions?)value; }

        public Schedules()
        {
            ScheduleList = new();
        }
    }
}
