/*
 * Reads and writes an XML route format whose root element is TSH_Route, holding a WayPoints list
 * with one WayPoint element per waypoint. Coordinates in this format are stored in minutes, so
 * Import divides by 60 and Export multiplies by 60. Each WayPoint after the first also carries the
 * cross-track limits and safety contour of the leg that ends at it. Optional attributes are read
 * through the small Try helpers at the end, which leave a value unset when it is absent or
 * unparsable.
 */
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows;

namespace Chartplanner.Manager.RouteImportExport
{
    class TransasNaviSailor : IRouteProvider
    {
        private const string RouteHeader = "TSH_Route";

        /// <summary>
        /// Reports the name of the first node only. If a file begins with an XML declaration, that
        /// declaration's node is read first; Export omits the declaration. Parse errors thrown
        /// while reading are turned into false.
        /// </summary>
        public bool CheckFile(string fileName)
        {
            using XmlReader oReader = XmlReader.Create(fileName);
            try
            {
                return oReader.Read() && string.Equals(oReader.Name, "TSH_Route");
            }
            catch
            {
                return false;
            }
        }

        public IRoute Import(string fileName)
        {
            IRoute route = Route.Create();
            // Lat, Lon and LegType are read without checks, while Id, WPName, TurnRadius and the
            // leg values are optional.
            XElement oDoc = XDocument.Load(fileName).Element("TSH_Route");
            var waypoints = oDoc.Element("WayPoints").Elements("WayPoint").ToList();
            for (var i = 0; i < waypoints.Count; i++)
            {
                var wayPoint = waypoints[i];
                LegType lt = LegType.RhumbLine;
                string LegTypeAttr = wayPoint.Attribute("LegType").Value;
                // In this format "0" means great circle; every other value becomes rhumb line,
                // matching Export, which writes "1" for rhumb line.
                if (LegTypeAttr == "0")
                {
                    lt = LegType.GreatCircle;
                }

                double pntLat = double.Parse(wayPoint.Attribute("Lat").Value, CultureInfo.InvariantCulture);
                double pntLong = double.Parse(wayPoint.Attribute("Lon").Value, CultureInfo.InvariantCulture);
                // The file holds minutes of arc: a Lat of 3240 becomes 54.0 degrees.
                pntLat = pntLat / 60;
                pntLong = pntLong / 60;

                Waypoint wp = new Waypoint(new Point(pntLong, pntLat), lt, VesselSettingsManager.GetSetting(v => v.DefaultSpeed));
                route.Waypoints.Add(wp);

                // Id and name are applied only when present and valid, so waypoints keep the
                // values Waypoint gave them otherwise; a blank WPName is treated as absent.
                if (TryParseIntAttribute(wayPoint, "Id", out var pointIndex))
                {
                    wp.Id = pointIndex;
                }

                if (TryGetAttribute(wayPoint, "WPName", out var name) && !string.IsNullOrWhiteSpace(name))
                {
                    wp.Name = name;
                }

                if (TryParseDecimalAttribute(wayPoint, "TurnRadius", out var turnRadius))
                {
                    wp.TurnRadius = turnRadius;
                }

                // The leg values on the element at i belong to the leg from waypoint i - 1 to i,
                // which exists in route.Legs once the waypoint at i has been added.
                if (i > 0)
                {
                    var leg = route.Legs[i - 1];
                    if (TryParseDecimalAttribute(wayPoint, "PortXTE", out var portXtd))
                    {
                        leg.PortsideXtd = portXtd;
                    }

                    if (TryParseDecimalAttribute(wayPoint, "StbXTE", out var starboardXtd))
                    {
                        leg.StarboardXtd = starboardXtd;
                    }

                    if (TryParseDecimalAttribute(wayPoint, "SafetyContour", out var safetyContour))
                    {
                        leg.SafetyContour = safetyContour;
                    }
                }
            }


            return route;
        }



        public void Export(IRoute route, string fileName)
        {
            using var xw = XmlWriter.Create(fileName, new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true
            });

            xw.WriteStartElement(RouteHeader);
            xw.WriteAttributeString("RtVersion", "3");
            xw.WriteStartElement("WayPoints");
            xw.WriteAttributeString("WPCount", route.Waypoints.Count.ToString(CultureInfo.InvariantCulture));

            for (var i = 0; i < route.Waypoints.Count; i++)
            {
                var wayPoint = route.Waypoints[i];
                xw.WriteStartElement("WayPoint");
                xw.WriteAttributeString("Id", wayPoint.Id.ToString(CultureInfo.InvariantCulture));

                var name = wayPoint.Name;
                // A name equal to the default form "WP" plus the id is written empty, and on
                // import a blank WPName is skipped.
                if (name == $"WP{wayPoint.Id}")
                {
                    name = string.Empty;
                }

                xw.WriteAttributeString("WPName", name ?? string.Empty);
                xw.WriteAttributeString("LegType", wayPoint.LegType == LegType.RhumbLine ? "1" : "0");
                // Degrees are turned back into minutes, the inverse of the division in Import.
                xw.WriteAttributeString("Lat", (wayPoint.Position.Y * 60.0).ToString(CultureInfo.InvariantCulture));
                xw.WriteAttributeString("Lon", (wayPoint.Position.X * 60.0).ToString(CultureInfo.InvariantCulture));
                if (i > 0)
                {
                    var leg = route.Legs[i - 1];
                    xw.WriteAttributeString("PortXTE", leg.PortsideXtd.ToString(CultureInfo.InvariantCulture));
                    xw.WriteAttributeString("StbXTE", leg.StarboardXtd.ToString(CultureInfo.InvariantCulture));
                    xw.WriteAttributeString("SafetyContour", leg.SafetyContour.ToString(CultureInfo.InvariantCulture));
                }
                xw.WriteAttributeString("TurnRadius", wayPoint.TurnRadius.ToString(CultureInfo.InvariantCulture));
                xw.WriteEndElement();
            }

            // These two calls close WayPoints and then the TSH_Route root.
            xw.WriteEndElement();
            xw.WriteEndElement();
        }

        /// <summary>
        /// Returns true whenever the attribute exists, even if its value is empty; the value is
        /// null only when the attribute is missing.
        /// </summary>
        private static bool TryGetAttribute(XElement element, string attributeName, out string value)
        {
            var attr = element.Attribute(attributeName);
            value = attr?.Value;
            return attr != null;
        }

        /// <summary>
        /// Fails when the attribute is missing or unparsable, leaving value at 0.
        /// NumberStyles.Float with the invariant culture accepts forms such as "-1.5" and "1.5e-1".
        /// </summary>
        private static bool TryParseDecimalAttribute(XElement element, string attributeName, out decimal value)
        {
            value = default;
            return TryGetAttribute(element, attributeName, out var str)
                && decimal.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static bool TryParseIntAttribute(XElement element, string attributeName, out int value)
        {
            value = default;
            return TryGetAttribute(element, attributeName, out var str)
                && int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }
    }
}
