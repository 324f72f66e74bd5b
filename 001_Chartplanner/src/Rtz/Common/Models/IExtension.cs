using System.Xml;

namespace Chartplanner.Rtz.Common.Models
{
    /// <summary>
    /// One vendor extension element: its identifying attributes and its content kept as raw XML.
    /// </summary>
    public interface IExtension
    {
        string Manufacturer { get; set; }
        string Name { get; set; }
        string Version { get; set; }
        XmlElement[] Content { get; set; }
        XmlAttribute[] AnyAttributes { get; set; }
    }
}
