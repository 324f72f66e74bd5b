using System.Collections.Generic;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_2.Models
{
    /// <summary>
    /// Represents the extensions wrapper element in RTZ version 1.2.
    /// </summary>
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public class Extensions : IExtensions
    {
        /// <summary>
        /// Gets or sets the list of extension objects (first element in schema).
        /// </summary>
        [XmlElement("extension")]
        public List<Extension> ExtensionList { get; set; }

        /// <summary>
        /// Initializes a new instance of the Extensions class.
        /// </summary>
        public Extensions()
        {
            // Starts empty so that converters can add extensions directly. An empty list writes no
            // extension elements.
            ExtensionList = new List<Extension>();
        }
    }
}
