namespace Chartplanner.Model
{
    using System.Windows;

    /// <summary>
    /// Combine kml positioning
    /// </summary>
    internal class Position
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Position()
        {
            // These defaults stand in for missing screenXY attributes: anchor (0,0) with both axes
            // in fraction units.
            LowerLeftAnchorPoint = new Point(0, 0);
            XUnit = OffsetUnit.Fraction;
            YUnit = OffsetUnit.Fraction;
        }

        /// <summary>
        /// Unit type along the X-axis.
        /// </summary>
        public OffsetUnit XUnit { get; set; }

        /// <summary>
        /// Unit type along the Y-axis.
        /// </summary>
        public OffsetUnit YUnit { get; set; }

        /// <summary>
        /// Gets or sets lower left anchor point of the image.
        /// </summary>
        public Point LowerLeftAnchorPoint { get; set; }
    }
}
