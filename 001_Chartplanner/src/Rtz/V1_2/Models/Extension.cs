using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_2.Models
{
    /// <summary>
    /// Represents an extension element in RTZ version 1.2.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Extension
    {
        /// <summary>
        /// Gets or sets the manufacturer of the extension.
        /// </summary>
        [XmlAttribute("manufacturer")]
        [Required]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the name of the extension.
        /// </summary>
        [XmlAttribute("name")]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the version of the extension.
        /// </summary>
        [XmlAttribute("version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the content of the extension.
        /// This is an XmlElement[] to allow arbitrary XML content.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Content { get; set; }

        /// <summary>
        /// Gets or sets the any attributes of the extension.
        /// This is an XmlAttribute[] to allow arbitrary XML attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttributes { get; set; }

        /// <summary>
        /// Initializes a new instance of the Extension class.
        /// </summary>
        public Extension()
        {
            // Both arrays start empty rather than null, so code that reads Content or
            // AnyAttributes on a new instance does not need a null check.
            Content = new XmlElement[0];
            AnyAttributes = new XmlAttribute[0];
        }

        /// <summary>
        /// Initializes a new instance of the Extension class.
        /// </summary>
        /// <param name="manufacturer">The manufacturer of the extension.</param>
        /// <param name="name">The name of the extension.</param>
        public Extension(string manufacturer, string name)
        {
            // The manufacturer and name are stored as given. The Required attributes are checked
            // only by a separate validator, never by this constructor or by XmlSerializer.
            Manufacturer = manufacturer;
            Name = name;
            Content = new XmlElement[0];
            AnyAttributes = new XmlAttribute[0];
        }
    }
}
