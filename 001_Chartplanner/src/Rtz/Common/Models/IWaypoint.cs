/*
 * One route waypoint: numeric Id, optional revision, name, turn radius, position, leg settings and
 * extensions.
 */
namespace Chartplanner.Rtz.Common.Models
{
    public interface IWaypoint
    {
        uint Id { get; set; }
        uint? Revision { get; set; }
        string Name { get; set; }
        decimal? Radius { get; set; }
        IPosition Position { get; set; }
        ILeg Leg { get; set; }
        IExtensions Extensions { get; set; }
    }
}
