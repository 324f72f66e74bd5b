/*
 * Contract that builds a diagnostics report and returns it as a Stream.
 */
using System.IO;

namespace Chartplanner.Manager.SupportManager
{
    public interface ICreateDiagnosticsReport
    {
        Stream Create();
    }
}
