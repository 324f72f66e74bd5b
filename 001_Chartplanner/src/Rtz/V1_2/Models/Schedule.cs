/*
 * Holds one named RTZ 1.2 schedule with optional manual, calculated and extensions elements. Each
 * is exposed as its concrete type for XmlSerializer and as its interface through ISchedule.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_2.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
	public class Schedule : ISchedule
	{
		[XmlAttribute("id")]
		[Required]
		public uint Id { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlElement("manual")]
		public Manual Manual { get; set; }
		/// <summary>
		/// The setter casts, so an ISchedule user passing another IManual implementation gets
		/// InvalidCastException.
		/// </summary>
		IManual ISchedule.Manual
		{
			get => Manual;
			set => Manual = (Manual) value;
		}

		[XmlElement("calculated")]
		public Calculated Calculated { get; set; }
		ICalculated ISchedule.Calculated
		{
			get => Calculated;
			set => Calculated = (Calculated) value;
		}

		[XmlElement("extensions")]
		public Extensions Extensions { get; set; }
		IExtensions ISchedule.Extensions
		{
			get => Extensions;
			set => Extensions = (Extensions) value;
		}

		/// <summary>
		/// XmlSerializer needs this constructor because it creates instances without arguments.
		/// </summary>
		public Schedule() { }

		public Schedule(uint id, string name = null)
		{
			Id = id;
			Name = name;
		}
	}
}
