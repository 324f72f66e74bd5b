using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.SupportManager
{
    /// <summary>
    /// Entry to the support functions: the diagnostics of Chartplanner and of the system, the
    /// diagnostics report and the zip archive that is sent to support.
    /// </summary>
    public class SupportFactory : BaseFactory
    {
        public SupportController Controller => new SupportController();
    }

    public class SupportController : BaseFactory
    {
        public IChartplannerDiagnosticsController ChartplannerDiagnostics => ServeInstance<IChartplannerDiagnosticsController>(() => new ChartplannerDiagnosticsController());

        public ISystemDiagnosticsController SystemDiagnostics => ServeInstance<ISystemDiagnosticsController>(() => new SystemDiagnosticsController());

        public ICreateDiagnosticsReport CreateDiagnosticsReport => ServeInstance<ICreateDiagnosticsReport>(() => new CreateDiagnosticsReport());

        public ICreateDiagnosticsZipArchive CreateDiagnosticsZipArchive => ServeInstance<ICreateDiagnosticsZipArchive>(() => new CreateDiagnosticsZipArchive());
    }
}
