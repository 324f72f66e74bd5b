/*
 * Maps an RTZ 1.0 schedule element: a numeric id, an optional name, and optional manual,
 * calculated and extensions children. It exposes these through ISchedule, whose setters accept
 * only this namespace's concrete types.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
    public class Schedule : ISchedule
    {
        #region XML information<schedule>

        [XmlAttribute("id")]
        [Required]
        public uint Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("manual")]
        public Manual Manual { get; set; }
        /// <summary>
        /// The interface setters cast, so assigning another IManual or ICalculated implementation
        /// throws an InvalidCastException, while null is accepted.
        /// </summary>
        IManual ISchedule.Manual { get => Manual; set => Manual = (Manual)value; }

        [XmlElement("calculated")]
        public Calculated Calculated { get; set; }
        ICalculated ISchedule.Calculated { get => Calculated; set => Calculated = (Calculated)value; }

        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }
        IExtensions ISchedule.Extensions { get => Extensions; set => Extensions = (Extensions)value; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object before
        /// filling it from the XML.
        /// </summary>
        public Schedule() { }

        public Schedule(uint id, string name = null)
        {
            Id = id;
            Name = name;
        }

        #endregion
    }
}
