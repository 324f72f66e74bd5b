/*
 * Empty XML type in the RTZ 1.0 namespace with no members to serialize.
 */
using System.Xml.Serialization;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class Extension
	{
		public Extension()
		{
		}
	}
}
