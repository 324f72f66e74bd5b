/*
 * One schedule, identified by Id and name, with manual and calculated variants.
 */
namespace Chartplanner.Rtz.Common.Models
{
    public interface ISchedule
    {
        uint Id { get; set; }
        string Name { get; set; }
        IManual Manual { get; set; }
        ICalculated Calculated { get; set; }
        IExtensions Extensions { get; set; }
    }
}
