using System;

namespace Chartplanner.License
{
    /// <summary>
    /// One module of the cpLicense. This is used to determine if the user has access to some specific modules of chartplanner.
    /// </summary>
    public interface IModuleLicense
    {
        /// <summary>
        /// A module may be enabled with an end date; ModuleEnabledUntilDate gives that date.
        /// </summary>
        bool IsModuleEnabled { get; }

        DateTime ModuleEnabledUntilDate { get; }

        string ModuleName { get; }
    }
}
