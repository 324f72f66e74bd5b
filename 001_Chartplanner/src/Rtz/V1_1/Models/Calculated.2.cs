/*
 * Holds the calculated schedule elements and extensions of a V1_1 schedule for XML, and exposes
 * them through ICalculated for version-neutral code.
 */
using Chartplanner.Rtz.Common.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Calculated : ICalculated
    {
        [XmlElement("scheduleElement")]
        public List<ScheduleElement> ScheduleElements { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        #region ICalculated Implementation

        IEnumerable<IScheduleElement> ICalculated.ScheduleElements
        {
            // Returns a lazy cast view over the list, or null when the list is null.
            get => ScheduleElements?.Cast<IScheduleElement>();
            // ToList enumerates at once, so an element that is not a V1_1 ScheduleElement throws
            // InvalidCastException here; null stores null.
            set => ScheduleElements = value?.Cast<ScheduleElement>().ToList();
        }

        IExtensions ICalculated.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        #endregion

        public Calculated()
        {
            this.ScheduleElements = new List<ScheduleElement>();
        }
    }
}
