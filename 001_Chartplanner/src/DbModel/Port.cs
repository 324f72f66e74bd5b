/*
 * Entity of the Port table: a named port in a region, its latitude and longitude, and a size code.
 */
namespace Chartplanner.DbModel
{
    public class Port
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Region { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// The Model.Portsize value.
        /// </summary>
        public byte Size { get; set; }
    }
}
