/*
 * Describes one vendor extension in a V1_1 route: required manufacturer and name attributes and an
 * optional version. Any further XML elements and attributes are kept as raw nodes, so the
 * serializer can round-trip content it has no types for.
 */
using Chartplanner.Rtz.Common.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Extension
    {
        [XmlAttribute("manufacturer")]
        [Required]
        public string Manufacturer { get; set; }
        [XmlAttribute("name")]
        [Required]
        public string Name { get; set; }
        [XmlAttribute("version")]
        public string Version { get; set; }
        /// <summary>
        /// arbitrary XML code goes here
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Content { get; set; }
        /// <summary>
        /// arbitrary XML attributes go here
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttributes { get; set; }
        public Extension()
        {
            // Both arrays start empty instead of null, so code iterating Content or AnyAttributes
            // on a new instance needs no null check.
            this.Content = Array.Empty<XmlElement>();
            this.AnyAttributes = Array.Empty<XmlAttribute>();
        }
        public Extension(string manufacturer, string name)
        {
            this.Manufacturer = manufacturer;
            this.Name = name;
            this.Content = Array.Empty<XmlElement>();
            this.AnyAttributes = Array.Empty<XmlAttribute>();
        }
    }
}
