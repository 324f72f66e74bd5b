/*
 * A feature found on a run, with its identifier in an ID element and an optional depth.
 */
using System.Xml.Serialization;

namespace Chartplanner.EncViewer.RouteChecks.Models
{
    public class Feature
    {
        [XmlElement("ID")]
        public string Id { get; set; }

        public decimal? Depth { get; set; }
    }
}
