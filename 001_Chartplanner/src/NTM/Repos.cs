/*
 * Exposes an IAvailableNtmWeeks instance, created through the ServeInstance helper inherited from
 * BaseFactory.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.NTM.Repository;

namespace Chartplanner.NTM
{
    public class Repos : BaseFactory
    {
        internal IAvailableNtmWeeks AvailableNtmWeeks
        {
            get
            {
                return ServeInstance(() => new AvailableNtmWeeks());
            }
        }
    }
}
