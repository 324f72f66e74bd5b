/*
 * Reads and writes the Admiralty e-Navigator XML route file as an IRouteProvider. CheckFile claims
 * a file by its root element, Import turns each Waypoint element into a route waypoint, and Export
 * writes them back. Import runs in two passes: it first adds every waypoint, then copies
 * cross-track limits onto the route's legs, matching leg i to the i-th Waypoint element. Missing
 * optional attributes leave the waypoint's own values, except speed, which falls back to the
 * vessel's default speed.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;

namespace Chartplanner.Manager.RouteImportExport
{
    /// <summary>
    /// Admiralty e-Navigator route file (.rtx): an XML document whose root "Route" element holds one
    /// "Waypoint" element a waypoint, with the position in decimal degrees (invariant culture).
    /// Leg type ("RL"/"GC"), speed and cross-track limits are written on the waypoint that starts
    /// the leg; the last waypoint carries no leg values.
    /// </summary>
    class AdmiraltyENavigator : IRouteProvider
    {
        private const string RouteElement = "Route";
        private const string WaypointElement = "Waypoint";

        public bool CheckFile(string fileName)
        {
            try
            {
                using XmlReader reader = XmlReader.Create(fileName);
                // Only an unqualified root named Route is claimed, so RTZ files (a namespaced
                // "route") are left to their own provider.
                return reader.MoveToContent() == XmlNodeType.Element && reader.Name == RouteElement && reader.NamespaceURI.Length == 0;
            }
            catch (XmlException)
            {
                // Only malformed XML counts as not this format; a missing or unreadable file still
                // throws.
                return false;
            }
        }

        public IRoute Import(string fileName)
        {
            IRoute route = Route.Create();
            // The list is kept so the second pass can index the same elements by leg number.
            var elements = XDocument.Load(fileName).Root.Elements(WaypointElement).ToList();
            foreach (var element in elements)
            {
                // Any value other than exactly "GC", including a missing attribute, gives a rhumb
                // line.
                var legType = (string)element.Attribute("LegType") == "GC" ? LegType.GreatCircle : LegType.RhumbLine;
                var speed = (double?)element.Attribute("Speed") ?? VesselSettingsManager.GetSetting(v => v.DefaultSpeed);
                // Lat and Lon are required, because the explicit cast throws when the attribute is
                // missing; the point takes longitude as X and latitude as Y.
                var waypoint = new Waypoint(new Point((double)element.Attribute("Lon"), (double)element.Attribute("Lat")), legType, speed);

                var id = (int?)element.Attribute("Id");
                if (id.HasValue)
                {
                    waypoint.Id = id.Value;
                }

                var name = (string)element.Attribute("Name");
                // A blank name is skipped, so the empty Name that Export writes for an unnamed
                // waypoint does not become a name on import.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    waypoint.Name = name;
                }

                var turnRadius = (decimal?)element.Attribute("TurnRadius");
                if (turnRadius.HasValue)
                {
                    waypoint.TurnRadius = turnRadius.Value;
                }

                route.Waypoints.Add(waypoint);
            }

            // Legs are read from the route only after all waypoints are added, and a limit is set
            // only where its attribute is present.
            for (var i = 0; i < route.Legs.Count; i++)
            {
                var portXtd = (decimal?)elements[i].Attribute("PortXTD");
                if (portXtd.HasValue)
                {
                    route.Legs[i].PortsideXtd = portXtd.Value;
                }

                var starboardXtd = (decimal?)elements[i].Attribute("StbdXTD");
                if (starboardXtd.HasValue)
                {
                    route.Legs[i].StarboardXtd = starboardXtd.Value;
                }
            }

            return route;
        }

        public void Export(IRoute route, string fileName)
        {
            // The route name is the file name without its extension, so "Leg1.rtx" gives "Leg1".
            var root = new XElement(RouteElement, new XAttribute("Name", Path.GetFileNameWithoutExtension(fileName)));
            for (var i = 0; i < route.Waypoints.Count; i++)
            {
                var waypoint = route.Waypoints[i];
                var element = new XElement(WaypointElement,
                    new XAttribute("Id", waypoint.Id),
                    new XAttribute("Name", waypoint.Name ?? string.Empty),
                    new XAttribute("Lat", waypoint.Position.Y),
                    new XAttribute("Lon", waypoint.Position.X),
                    new XAttribute("TurnRadius", waypoint.TurnRadius));
                if (i < route.Legs.Count)
                {
                    element.Add(new XAttribute("LegType", waypoint.LegType == LegType.GreatCircle ? "GC" : "RL"),
                        new XAttribute("Speed", waypoint.Speed),
                        new XAttribute("PortXTD", route.Legs[i].PortsideXtd),
                        new XAttribute("StbdXTD", route.Legs[i].StarboardXtd));
                }

                root.Add(element);
            }

            // XAttribute formats the numbers with invariant formatting, which matches the
            // invariant parsing on import.
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(fileName);
        }
    }
}
