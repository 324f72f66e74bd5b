/*
 * One checked leg: its index and areas come from XML, while Leg is XmlIgnore and is set outside
 * serialization to link the result to a route leg.
 */
using Chartplanner.Model;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Chartplanner.EncViewer.RouteChecks.Models
{
    public class RouteLeg
    {
        public int Index { get; set; }

        [XmlArray("Areas")]
        [XmlArrayItem("Area")]
        public List<Area> Areas { get; set; }

        [XmlIgnore]
        public ILeg Leg { get; set; }

        public RouteLeg()
        {
            Areas = new List<Area>();
        }
    }
}
