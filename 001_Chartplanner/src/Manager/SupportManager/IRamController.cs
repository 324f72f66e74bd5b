/*
 * Contract that returns a RamStatistics struct holding the three memory figures.
 */
namespace Chartplanner.Manager.SupportManager
{
    public interface IRamController
    {
        RamStatistics GetRamStatistics();
    }
}
