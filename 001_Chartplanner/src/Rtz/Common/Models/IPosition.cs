/*
 * A latitude and longitude pair, both held as decimal.
 */
namespace Chartplanner.Rtz.Common.Models
{
    public interface IPosition
    {
        decimal Latitude { get; set; }
        decimal Longitude { get; set; }
    }
}
