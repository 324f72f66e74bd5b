namespace Chartplanner.Mapping
{
    /// <summary>
    /// Structure for a zoomlevel.
    /// </summary>
    public struct ZoomLevel
    {
        /// <summary>
        /// The maximum zoomlevel.
        /// </summary>
        public const double MAX_ZOOM_LEVEL = 17.0;

        /// <summary>
        /// The minimum zoomlevel.
        /// </summary>
        public const double MIN_ZOOM_LEVEL = 2.3;

        /// <summary>
        /// Construct a new <see cref="ZoomLevel"/>. Check if the value is in bounds.
        /// </summary>
        /// <param name="zoomLevel">The value of the zoomlevel.</param>
        public ZoomLevel(double zoomLevel)
        {
            // NaN fails both comparisons, so it passes through unclamped.
            if (zoomLevel < MIN_ZOOM_LEVEL)
            {
                zoomLevel = MIN_ZOOM_LEVEL;
            }
            else if (zoomLevel > MAX_ZOOM_LEVEL)
            {
                zoomLevel = MAX_ZOOM_LEVEL;
            }

            Value = zoomLevel;
        }

        #region Public Properties

        /// <summary>
        /// Gets the value of the zoomlevel.
        /// </summary>
        public double Value { get; }

        #endregion Public Properties

        /// <summary>
        /// Determines whether the specified <see cref="ZoomLevel"/> objects have the same value.
        /// </summary>
        /// <param name="obj">The <see cref="ZoomLevel"/> to compare.</param>
        /// <returns>true if value parameter is equal to the value of this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is ZoomLevel zoomLevel)
            {
                // Exact double comparison, so 17.0 and 16.9999999 count as different zoom levels.
                return Value == zoomLevel.Value;
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for this <see cref="ZoomLevel"/>.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Uses the same value as Equals, so equal zoom levels always hash alike.
            return Value.GetHashCode();
        }
    }
}
