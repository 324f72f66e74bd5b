/*
 * One area on a checked leg: its type and the runs through it, serialized as a Runs list of Run
 * elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Chartplanner.EncViewer.RouteChecks.Models
{
    public class Area
    {
        public AreaType AreaType { get; set; }

        [XmlArray("Runs")]
        [XmlArrayItem("Run")]
        public List<Run> Runs { get; set; }

        public Area()
        {
            Runs = new List<Run>();
        }

    }
}
