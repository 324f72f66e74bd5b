/*
 * Entry point to the diagnostics. The RAM and OS controllers are handed out through
 * BaseFactory.ServeInstance, while Functions and the function properties below build new objects
 * on every read.
 */
using System;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager.SupportManager.Controller.OS.Functions;

namespace Chartplanner.Manager.SupportManager
{
    public class SystemDiagnosticsController : BaseFactory, ISystemDiagnosticsController
    {
        public IRamController RamController => ServeInstance(() => { return new RamController(); });
        public IOSController OSController => ServeInstance(() => { return new OSController(); });
        public SystemDiagnosticsFunctions Functions => new SystemDiagnosticsFunctions();
    }

    public class SystemDiagnosticsFunctions
    {
        /// <summary>
        /// Internal, so only code in this assembly, such as the two controllers, can reach the raw
        /// functions.
        /// </summary>
        internal IRamFunctions RamFunctions => new RamFunctions();
        internal IOperatingSystemFunctions OperatingSystem => new OperatingSystemFunctions();
    }
}
