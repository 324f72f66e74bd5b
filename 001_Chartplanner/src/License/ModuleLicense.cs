/*
 * Holds one module's name and end date, set through Create and read-only afterwards. A module
 * counts as enabled while the local clock is at or before the end date, so placeholders ending at
 * DateTime.MinValue are never enabled.
 */
using System;

using Chartplanner.Manager;

namespace Chartplanner.License
{
    class ModuleLicense : IModuleLicense
    {
        public static IModuleLicense Create(DateTime featureEndDate, string featureName)
        {
            return new ModuleLicense { ModuleEnabledUntilDate = featureEndDate, ModuleName = featureName };
        }

        public bool IsModuleEnabled => DateTime.Now <= ModuleEnabledUntilDate;

        public DateTime ModuleEnabledUntilDate { get; private set; }

        public string ModuleName { get; private set; }
    }
}
