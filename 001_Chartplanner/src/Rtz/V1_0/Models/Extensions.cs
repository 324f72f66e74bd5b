/*
 * Keeps an extensions node as raw XML: XmlAnyElement gathers the child elements into AnyElements
 * on read and writes them back out.
 */
using System.Xml;
using System.Xml.Serialization;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.V1_0.Models
{
	[XmlType(Namespace = "http://www.cirm.org/RTZ/1/0")]
	public class Extensions : IExtensions
	{
		[XmlAnyElement]
		public XmlElement[] AnyElements { get; set; }
	}
}
