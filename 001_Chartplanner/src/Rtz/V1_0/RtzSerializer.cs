/*
 * Binds the shared generic serializer to the 1.0 Route type and the RTZ 1.0 namespace URI.
 */
using Chartplanner.Rtz.V1_0.Models;

namespace Chartplanner.Rtz.V1_0
{
	public class RtzSerializer : Common.RtzSerializer<Route>
	{
		public RtzSerializer() : base("http://www.cirm.org/RTZ/1/0")
		{
		}
	}
}
