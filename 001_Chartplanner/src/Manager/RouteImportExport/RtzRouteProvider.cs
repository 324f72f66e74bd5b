using System;
using System.IO;
using System.Xml;
using Chartplanner.Model;
using Chartplanner.Rtz;

namespace Chartplanner.Manager.RouteImportExport
{
    /// <summary>
    /// Reads and writes RTZ route files through RtzManager. Import takes any of the versions 1.0,
    /// 1.1 and 1.2 (the version is read from the file); Export writes the version given here.
    /// </summary>
    class RtzRouteProvider : IRouteProvider
    {
        private const string RtzNamespacePrefix = "http://www.cirm.org/RTZ/";

        private readonly RtzVersion _version;

        public RtzRouteProvider(RtzVersion version)
        {
            _version = version;
        }

        /// <summary>
        /// Accepts an XML file whose root is a route element in an RTZ namespace or carrying a
        /// version attribute; anything that does not parse as XML is not claimed.
        /// </summary>
        public bool CheckFile(string fileName)
        {
            try
            {
                using XmlReader reader = XmlReader.Create(fileName);
                return reader.MoveToContent() == XmlNodeType.Element
                    && reader.LocalName == "route"
                    && (reader.NamespaceURI.StartsWith(RtzNamespacePrefix) || !string.IsNullOrEmpty(reader.GetAttribute("version")));
            }
            catch (XmlException)
            {
                return false;
            }
        }

        public IRoute Import(string fileName)
        {
            return new RtzManager().ImportRoute(File.ReadAllText(fileName));
        }

        /// <summary>
        /// The route is named after the file. Nothing is written when the user cancels the version
        /// question.
        /// </summary>
        public void Export(IRoute route, string fileName)
        {
            string content = new RtzManager().ExportRoute(route, Path.GetFileNameWithoutExtension(fileName), _version);
            if (content != null)
            {
                File.WriteAllText(fileName, content);
            }
        }
    }
}
