/*
 * Wraps the extension entries of a V1_1 element; each Extension is written as a repeated extension
 * element, and the list starts empty.
 */
using Chartplanner.Rtz.Common.Models;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1.Models
{
    [XmlType(Namespace = "http://www.cirm.org/RTZ/1/1")]
    public class Extensions : IExtensions
    {
        [XmlElement("extension")]
        public List<Extension> ExtensionList { get; set; }
        public Extensions()
        {
            this.ExtensionList = new List<Extension>();
        }

    }
}
