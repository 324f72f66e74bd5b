/*
 * Binds the generic RTZ serializer to the V1_1 Route type and the V1_1 namespace.
 */
using Chartplanner.Rtz.Common;
using Chartplanner.Rtz.V1_1.Models;
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_1
{
    public class RtzSerializer : RtzSerializer<Route>
    {
        public RtzSerializer() : base("http://www.cirm.org/RTZ/1/1") { }
    }
}
