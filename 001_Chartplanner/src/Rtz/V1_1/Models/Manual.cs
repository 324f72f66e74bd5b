/*
 * Holds a manually entered V1_1 schedule for XML, with its schedule elements and extensions,
 * exposed through IManual with casts to the V1_1 types.
 */
using Chartplanner.Rtz.Common.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Manual : IManual
    {
        [XmlElement("scheduleElement")]
        [MinLength(1, ErrorMessage = "Manual schedule must contain at least one schedule element")]
        public List<ScheduleElement> ScheduleElements { get; set; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        #region IManual Implementation

        IEnumerable<IScheduleElement> IManual.ScheduleElements
        {
            get => ScheduleElements?.Cast<IScheduleElement>();
            // ToList enumerates at once, so a non-V1_1 element throws InvalidCastException during
            // the set; null stores null.
            set => ScheduleElements = value?.Cast<ScheduleElement>().ToList();
        }

        IExtensions IManual.Extensions
        {
            get => Extensions;
            set => Extensions = (Extensions)value;
        }

        #endregion

        public Manual()
        {
            this.ScheduleElements = new List<ScheduleElement>();
        }
    }
}
