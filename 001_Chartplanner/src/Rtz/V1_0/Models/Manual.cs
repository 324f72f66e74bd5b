/*
 * Models a manual schedule as schedule elements plus optional extensions, exposed to shared code
 * through interface members that cast to and from the 1.0 classes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class Manual : IManual
	{
		public Manual()
		{
			ScheduleElements = new List<ScheduleElement>();
		}

		/// <summary>
		/// The constructor starts the list empty, so a new Manual fails this MinLength check until
		/// at least one element is added.
		/// </summary>
		[XmlElement("sheduleElement")]
		[MinLength(1, ErrorMessage = "Manual schedule must contain at least one schedule element")]
		public List<ScheduleElement> ScheduleElements { get; set; }

		[XmlElement("extensions")]
		public Extensions Extensions { get; set; }

		/*
		 * Member interface implementation
		 */
		IEnumerable<IScheduleElement> IManual.ScheduleElements
		{
			get { return ScheduleElements?.Cast<IScheduleElement>(); }
			set { ScheduleElements = value?.Cast<ScheduleElement>().ToList(); }
		}

		IExtensions IManual.Extensions
		{
			get { return Extensions; }
			set { Extensions = (Extensions)value; }
		}
	}
}
