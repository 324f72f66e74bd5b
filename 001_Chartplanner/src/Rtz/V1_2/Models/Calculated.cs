using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_2.Models
{
    /// <summary>
    /// Represents the calculated schedule information in RTZ version 1.2.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Calculated : ICalculated
    {
        /// <summary>
        /// Gets or sets the list of schedule elements (specific to v1.2).
        /// </summary>
        [XmlElement("scheduleElement")]
        public List<ScheduleElement> ScheduleElements { get; set; }

        /// <summary>
        /// Gets or sets the extensions for this calculated schedule (optional, specific to v1.2).
        /// </summary>
        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// Explicit interface members let shared converter code work through ICalculated, while
        /// XmlSerializer sees only the concrete v1.2 list.
        /// </summary>
        IEnumerable<IScheduleElement> ICalculated.ScheduleElements 
        { 
            get => ScheduleElements?.Cast<IScheduleElement>(); 
            // Each assigned item must be a v1.2 ScheduleElement, or ToList throws
            // InvalidCastException. Null clears the list to null rather than to empty.
            set => ScheduleElements = value?.Cast<ScheduleElement>().ToList(); 
        }
        
        IExtensions ICalculated.Extensions 
        { 
            get => Extensions; 
            // A direct cast: assigning an IExtensions from another version throws
            // InvalidCastException. Null is allowed.
            set => Extensions = (Extensions)value; 
        }

        /// <summary>
        /// Initializes a new instance of the Calculated class.
        /// </summary>
        public Calculated()
        {
            // Starts empty so that callers can add to the list without a null check.
            // Deserialization fills this same list.
            ScheduleElements = new List<ScheduleElement>();
        }
    }
}
