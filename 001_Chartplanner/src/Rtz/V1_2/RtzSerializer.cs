using Chartplanner.Rtz.Common;
using Chartplanner.Rtz.Common.Models;
using Chartplanner.Rtz.V1_2.Models;

namespace Chartplanner.Rtz.V1_2
{
    /// <summary>
    /// Serializer for RTZ version 1.2 route files.
    /// </summary>
    public class RtzSerializer : RtzSerializer<Models.Route>
    {
        /// <summary>
        /// Initializes a new instance of the RtzSerializer for version 1.2.
        /// </summary>
        public RtzSerializer() : base("http://www.cirm.org/RTZ/1/2")
        {
        }
    }
}
