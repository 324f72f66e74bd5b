/*
 * Turns a KML placemark into one WPF Geometry. Point elements become circles, lineString elements
 * become open polylines and polygon elements become filled path figures. A multiGeometry element
 * gathers its point, line and polygon children into a GeometryGroup. GetCoordinatesParts splits
 * KML coordinate text into tuples, and ParsePoint reads each tuple with longitude in X and
 * latitude in Y. OnClick reads a link out of the Description kept by the base class and hands it
 * to ShowHtml.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Chartplanner.Mapping.Functions;

namespace Chartplanner.Model
{
    internal class Placemark : Feature
    {
        // ReSharper disable once InconsistentNaming
        public Dictionary<string, string> SqlPolygon = new Dictionary<string, string>();

        public Placemark(XmlNode item, List<Style> styles, Uri uri)
            : base(item, styles, uri)
        {
            // Each matching child replaces Geometry, so with several geometry elements only the
            // last one is kept, and with none Geometry stays null.
            for (int i = 0; i < item.ChildNodes.Count; i++)
            {
                if (item.ChildNodes[i].Name.ToLower() == "multigeometry")
                {
                    GeometryGroup group = new GeometryGroup();

                    for (int j = 0; j < item.ChildNodes[i].ChildNodes.Count; j++)
                    {
                        // Other children of the multiGeometry are ignored.
                        if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "point")
                            group.Children.Add(KmlPoint(item.ChildNodes[i].ChildNodes[j]));
                        else if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "linestring")
                            group.Children.Add(KmlLinestring(item.ChildNodes[i].ChildNodes[j]));
                        else if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "polygon")
                            group.Children.Add(KmlPolygon(item.ChildNodes[i].ChildNodes[j]));
                    }

                    Geometry = group;
                }
                else if (item.ChildNodes[i].Name.ToLower() == "point")
                    Geometry = KmlPoint(item.ChildNodes[i]);
                else if (item.ChildNodes[i].Name.ToLower() == "linestring")
                    Geometry = KmlLinestring(item.ChildNodes[i]);
                else if (item.ChildNodes[i].Name.ToLower() == "polygon")
                    Geometry = KmlPolygon(item.ChildNodes[i]);
            }
        }

        /// <summary>
        /// Convert a KML linestring to a WPF geometry.
        /// </summary>
        /// <param name="item">Kml (Xml) linestringnode</param>
        /// <returns>WPF geometrie</returns>
        private Geometry KmlLinestring(XmlNode item)
        {
            // Only the first coordinates child is used, because the method returns as soon as it
            // has built that one line.
            for (int i = 0; i < item.ChildNodes.Count; i++)
            {
                GeometryGroup group = new GeometryGroup();

                if (item.ChildNodes[i].Name.ToLower() == "coordinates")
                {
                    string[] coordinates = GetCoordinatesParts(item.ChildNodes[i].InnerText);
                    PolyLineSegment poly = new PolyLineSegment();

                    // The start point is taken from the first tuple without the NaN check applied
                    // to the remaining tuples; IsFilled false keeps the line open and unfilled.
                    PathFigure figure = new PathFigure
                    {
                        StartPoint = ParsePoint(coordinates[0]),
                        IsFilled = false,
                        Segments = new PathSegmentCollection { poly }
                    };

                    for (int j = 1; j < coordinates.Length; j++)
                    {
                        Point point = ParsePoint(coordinates[j]);
                        // Tuples that ParsePoint cannot read, such as empty strings from doubled
                        // spaces, come back as NaN and are dropped.
                        if (!double.IsNaN(point.X) && !double.IsNaN(point.Y))
                            poly.Points.Add(point);
                    }

                    PathGeometry lineGeometry = new PathGeometry();
                    lineGeometry.Figures.Add(figure);
                    group.Children.Add(lineGeometry);
                    return group;
                }
            }

            // Reached when the lineString has no coordinates child.
            return null;
        }

        /// <summary>
        /// Convert a KML point to a wpf geometry
        /// </summary>
        /// <param name="item">Kml (Xml) pointnode</param>
        /// <returns>Wpf path geometrie</returns>
        private Geometry KmlPoint(XmlNode item)
        {
            // The circle has radius 10 on both axes, in the same units as the longitude and
            // latitude of its centre.
            for (int i = 0; i < item.ChildNodes.Count; i++)
                if (item.ChildNodes[i].Name.ToLower() == "coordinates")
                    return new EllipseGeometry(ParsePoint(item.ChildNodes[i].InnerText), 10, 10);

            return null;
        }

        /// <summary>
        /// Handle the mouse click event. If the placemark has an url it will be opend in the standard browser of the user.
        /// </summary>
        internal void OnClick()
        {
            if (!string.IsNullOrEmpty(Description) && Description.Contains("href"))
            {
                // Contains only checked for href, so a link not written as href followed by an
                // equals sign and a double quote makes this return early.
                var hrefIndex = Description.IndexOf("href=\"");
                if (hrefIndex < 0)
                    return;
                // Skips the six characters of href=" ; for the text href="page.html">more the
                // remainder is page.html">more, the first quote is at 9, and Remove(9) leaves
                // page.html.
                var start = hrefIndex + 6;
                var url = Description.Substring(start);
                var end = url.IndexOf('"');
                // Without a closing quote nothing is opened.
                if (end >= 0)
                    ShowHtml.Show(url.Remove(end));
            }
        }

        /// <summary>
        /// Convert a polygon to a wpf path geometry
        /// </summary>
        /// <param name="item">Kml (Xml) polygonnode</param>
        /// <returns>Wpf path geometry</returns>
        private Geometry KmlPolygon(XmlNode item)
        {
            // Create a PathGeometry to hold the WPF shape.
            PathGeometry pathGeom = new PathGeometry();
            // ReSharper disable once InconsistentNaming
            string wkt = "";

            for (int i = 0; i < item.ChildNodes.Count; i++)
            {
                // Outer and inner rings are added alike as filled figures to one PathGeometry,
                // whose default even-odd fill rule draws an inner ring lying inside the outer one
                // as a hole.
                if (item.ChildNodes[i].Name.ToLower() == "outerboundaryis" ||
                    item.ChildNodes[i].Name.ToLower() == "innerboundaryis")
                {
                    for (int j = 0; j < item.ChildNodes[i].ChildNodes.Count; j++)
                    {
                        if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "linearring")
                        {
                            wkt += string.IsNullOrEmpty(wkt) ? "(" : ",(";
                            for (int k = 0; k < item.ChildNodes[i].ChildNodes[j].ChildNodes.Count; k++)
                            {
                                if (item.ChildNodes[i].ChildNodes[j].ChildNodes[k].Name.ToLower() == "coordinates")
                                {
                                    wkt += item.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText.Trim().Replace(", ", ",").Replace(" ", "~").Replace(",", " ").Replace("~", ",");
                                    string[] coordinates = GetCoordinatesParts(item.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText);

                                    PolyLineSegment poly = new PolyLineSegment();
                                    PathFigure figure = new PathFigure
                                    {
                                        StartPoint = ParsePoint(coordinates[0]),
                                        IsFilled = true,
                                        Segments = new PathSegmentCollection { poly }
                                    };

                                    // As in KmlLinestring, later tuples that parse to NaN are
                                    // skipped.
                                    for (int l = 1; l < coordinates.Length; l++)
                                    {
                                        Point point = ParsePoint(coordinates[l]);
                                        if (!double.IsNaN(point.X) && !double.IsNaN(point.Y))
                                            poly.Points.Add(point);
                                    }

                                    pathGeom.Figures.Add(figure);
                                }
                            }
                            wkt += ")";
                        }
                    }
                }
            }

            return pathGeom;
        }

        private static readonly char[] coordinateSeparator = { ' ' };
        /// <summary>
        /// Trims the text and removes the space after commas, then splits on single spaces only:
        /// "4.5, 52.1,0 4.6,52.2,0" becomes "4.5,52.1,0" and "4.6,52.2,0". Tabs and line breaks
        /// between tuples are not separators.
        /// </summary>
        private static string[] GetCoordinatesParts(string coordinateString)
        {
            coordinateString = coordinateString.Trim().Replace(", ", ",");
            return coordinateString.Split(coordinateSeparator);
        }

        public Geometry Geometry { get; private set; }

        private static readonly char[] coordinatePartseparator = { ',' };

        /// <summary>
        /// Parse a kml coordinate string to a Wpf point
        /// </summary>
        /// <param name="coordinates">Kml coordinate string</param>
        /// <returns>Wpf point, or NaN coordinates when the string is invalid</returns>
        private Point ParsePoint(string coordinates)
        {
            // A tuple without a comma, including an empty one, yields a NaN point that callers can
            // filter out.
            if (!coordinates.Contains(","))
                return new Point(double.NaN, double.NaN);

            string[] split = coordinates.Split(coordinatePartseparator);

            // Only the first two parts are read, so an altitude such as the 0 in 4.5,52.1,0 is
            // ignored; an empty longitude or latitude also yields NaN.
            if (string.IsNullOrEmpty(split[0]) || string.IsNullOrEmpty(split[1]))
                return new Point(double.NaN, double.NaN);

            // Uses the invariant culture, so dots are decimal separators, and text that is not a
            // number throws.
            return new Point(double.Parse(split[0], CultureInfo.InvariantCulture), double.Parse(split[1], CultureInfo.InvariantCulture));
        }
    }
}
