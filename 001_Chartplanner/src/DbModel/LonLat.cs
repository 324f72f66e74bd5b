/*
 * Holds a longitude and latitude pair as two mutable doubles set by the constructor.
 */
namespace Chartplanner.DbModel
{
    public class LonLat 
    {
        public LonLat(double lon, double lat)
        {
            Longitude = lon;
            Latitude = lat;
        }
        public double Longitude { get; set; }

        public double Latitude { get; set; }
    }
}
