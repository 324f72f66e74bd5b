/*
 * Leg geometry for RTZ routes, written to XML as Loxodrome (rhumb line) or Orthodrome (great
 * circle).
 */
using System.Xml.Serialization;

namespace Chartplanner.Rtz.Common.Models
{
    public enum GeometryType {
        
        [XmlEnum("Loxodrome")]
        Loxodrome,
        
        [XmlEnum("Orthodrome")]
        Orthodrome,
    }
}
