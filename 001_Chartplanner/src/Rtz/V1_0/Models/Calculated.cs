/*
 * Models a calculated schedule as a list of schedule elements plus optional extensions. Explicit
 * interface members cast between the 1.0 classes and the shared interfaces.
 */
using System.Collections.Generic;
using Chartplanner.Rtz.Common.Models;
using System.Linq;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class Calculated : ICalculated
	{
		public Calculated()
		{
			ScheduleElements = new List<ScheduleElement>();
		}

		[XmlElement("sheduleElement")]
		public List<ScheduleElement> ScheduleElements { get; set; }

		[XmlElement("extensions")]
		public Extensions Extensions { get; set; }

		/*
		 * Member interface implementations
		 */
		IEnumerable<IScheduleElement> ICalculated.ScheduleElements
		{
			get { return ScheduleElements?.Cast<IScheduleElement>(); }
			// ToList runs the cast at once, so any element that is not a 1.0 ScheduleElement
			// throws InvalidCastException, and a null value sets the list to null.
			set { this.ScheduleElements = value?.Cast<ScheduleElement>().ToList(); }
		}

		IExtensions ICalculated.Extensions
		{
			get { return this.Extensions; }
			set { this.Extensions = (Extensions)value; }
		}
	}
}
