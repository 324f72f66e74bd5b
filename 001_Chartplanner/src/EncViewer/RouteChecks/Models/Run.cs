using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Xml.Serialization;

namespace Chartplanner.EncViewer.RouteChecks.Models
{
    /// <summary>
    /// A stretch or point of a leg inside an area, with the features found there.
    /// </summary>
    public class Run
    {
        [XmlArray("Features")]
        [XmlArrayItem("Feature")]
        public List<Feature> Features { get; set; }

        public string Start { get; set; }

        public string End { get; set; }

        // ptFeature means that the run is a point, mapping to a point feature or a closest point of an area feature
        public string PtFeature { get; set; }

        // 'ClosestPoint' is 'empty' when the run has a 'Start' and 'End'.
        // 'ClosestPoint = true' when it is the closest point of an area feature.
        // 'ClosestPoint = false' when it is the connection point of two area features.
        public bool? ClosestPoint { get; set; }
        public Run()
        {
            Features = new List<Feature>();
        }

        /// <summary>
        /// Parses a coordinate string such as "12.5 55.25" into Point(55.25, 12.5). The first token
        /// becomes Y and the second X. Null or blank input returns null. A wrong token count or an
        /// unparsable token throws FormatException.
        /// </summary>
        public Point? GetPoint(Func<Run, string> pointStringSelector)
        {
            var pointString = pointStringSelector(this);

            if (string.IsNullOrWhiteSpace(pointString))
                return null;

            const string format = "Expected format is 'X Y'.";
            var coordinates = pointString.Split(' ');

            if (coordinates.Length != 2)
                throw new FormatException($"Invalid point format: '{pointString}'. {format}");

            if (!TryParsePointString(coordinates[1], out double x) || !TryParsePointString(coordinates[0], out double y))
                throw new FormatException($"Invalid point coordinates: '{pointString}'. X and Y should be doubles.");

            return new Point(x, y);
        }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal separator whatever the user's locale is.
        /// </summary>
        private bool TryParsePointString(string input, out double result)
        {
            return double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        }
    }
}
