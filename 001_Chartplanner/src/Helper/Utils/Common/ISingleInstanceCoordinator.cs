/*
 * Coordinates several running copies of the program. A secondary instance hands its arguments to
 * the primary, which receives them through the callback given to RegisterReadyForWork.
 */
using System;
using System.Collections.Generic;

namespace Chartplanner.Helper.Utils.Common
{
    internal interface ISingleInstanceCoordinator
    {
        void RegisterInstance();

        bool IsPrimaryInstance();

        void HandOverToPrimaryInstance(IList<string> args);

        void RegisterReadyForWork(Action<IList<string>> actionOnArgumentsOfSecondaryChartplanners);

        void Cleanup();
    }
}
