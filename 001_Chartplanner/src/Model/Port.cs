using System.Windows;

namespace Chartplanner.Model
{
    /// <summary>
    /// Immutable port record. Location is stored as (longitude, latitude).
    /// </summary>
    public class Port
    {
        /// <summary>
        /// Gets the name of the port.
        /// </summary>
        /// <value>
        /// The name of the port.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the region.
        /// </summary>
        /// <value>
        /// The region.
        /// </value>
        public string Region { get; private set; }

        /// <summary>
        /// Gets the location of the port.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public Point Location { get; private set; }

        /// <summary>
        /// Gets the size of the port.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public Portsize Size { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Port" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="region">The region.</param>
        /// <param name="location">The location.</param>
        /// <param name="size">The size.</param>
        public Port(string name, string region, Point location, Portsize size)
        {
            Name = name;
            Region = region;
            Location = location;
            Size = size;
        }
    }
}
