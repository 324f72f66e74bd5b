/*
 * Root of the route check XML: a RouteCheck element holding a RouteLegs list of RouteLeg items.
 * The constructor starts with an empty list, so a result with no legs can still be enumerated.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Chartplanner.EncViewer.RouteChecks.Models
{
    [XmlRoot("RouteCheck")]
    public class RouteCheckResult
    {
        #region Schema

        //  <?xml version="1.0" encoding="utf-8" standalone="yes"?>
        // <RouteCheck>
        //    <RouteLegs>
        //    </RouteLegs>
        // </RouteCheck>

        #endregion

        [XmlArray("RouteLegs")]
        [XmlArrayItem("RouteLeg")]
        public List<RouteLeg> RouteLegs { get; set; }

        public RouteCheckResult()
        {
            RouteLegs = new List<RouteLeg>();
        }
    }
}
