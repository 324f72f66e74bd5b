using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_1.Models
{
    /// <summary>
    /// Holds different schedule definitions.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Schedule : ISchedule
    {
        /// <summary>
        /// Empty constructor for serializer.
        /// </summary>
        public Schedule() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Schedule(uint id, string name = null)
        {
            // Required on a uint can never fail, because a value type always holds a value. An
            // object built with the parameterless constructor gets Id 0.
            Id = id;
            // A null name is left unset, so the name attribute is left out when the schedule is
            // written.
            Name = name;
        }

        /// <summary>
        /// Mandatory id of schedule. This id is referenced at waypoint level,
        /// to determine which schedule to use to which part of route and with
        /// what configuration.
        /// </summary>
        [XmlAttribute("id")]
        [Required]
        public uint Id { get; set; }

        /// <summary>
        /// Optional name for schedule.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Manual schedule definition.
        /// </summary>
        [XmlElement("manual")]
        public Manual Manual { get; set; }

        /// <summary>
        /// Calculated schedule definition.
        /// </summary>
        [XmlElement("calculated")]
        public Calculated Calculated { get; set; }

        /// <summary>
        /// Protocol-specific data as defined by extensions.
        /// </summary>
        [XmlElement("extensions")]
        public Extensions Extensions { get; set; }

        /// <summary>
        /// Manual schedule definition.
        /// </summary>
        IManual ISchedule.Manual
        {
            // Returns the same instance as the public Manual property.
            get => Manual;
            // Accepts only this version's Manual type; another IManual implementation throws
            // InvalidCastException, and null passes.
            set => Manual = (Manual)value;
        }

        /// <summary>
        /// Calculated schedule definition.
        /// </summary>
        ICalculated ISchedule.Calculated
        {
            // Returns the same instance as the public Calculated property.
            get => Calculated;
            // Only this version's Calculated type passes the cast; null clears the property.
            set => Calculated = (Calculated)value;
        }

        /// <summary>
        /// Protocol-specific data as defined by extensions.
        /// </summary>
        IExtensions ISchedule.Extensions
        {
            // Returns the same instance as the public Extensions property.
            get => Extensions;
            // Any IExtensions other than this version's Extensions type throws
            // InvalidCastException.
            set => Extensions = (Extensions)value;
        }
    }
}
