/*
 * Entry point for logging: Controller leads to the CpLogger and Function leads to the LogFilePath,
 * each served through BaseFactory.ServeInstance by a private nested class. Callers create a new
 * LoggingFactory per message, and every message still reaches one logger because CpLogger keeps it
 * static.
 */
using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.Logmanager
{
    public class LoggingFactory : BaseFactory
    {
        public ILoggingController Controller =>
            ServeInstance<ILoggingController>(() => new LoggingController());

        public ILoggingFunctions Function =>
            ServeInstance<ILoggingFunctions>(() => new LoggingFunctions());

        private class LoggingController : BaseFactory, ILoggingController
        {
            public ICpLogger CpLogger =>
                ServeInstance<ICpLogger>(() => new CpLogger());
        }

        private class LoggingFunctions : BaseFactory, ILoggingFunctions
        {
            public ILogFilePath LogFilePath =>
                ServeInstance<ILogFilePath>(() => new LogFilePath());
        }

    }
}
