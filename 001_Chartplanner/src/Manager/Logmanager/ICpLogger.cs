/*
 * Logger contract that takes either an exception or a plain string, plus a call to close the
 * logger.
 */
using System;

namespace Chartplanner.Manager.Logmanager
{
    public interface ICpLogger
    {
        void CloseLogger();

        void Log(Exception exception);

        void Log(string value);
    }
}
