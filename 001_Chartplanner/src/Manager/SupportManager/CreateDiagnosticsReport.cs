using System;
using System.IO;
using System.Text;

namespace Chartplanner.Manager.SupportManager
{
    /// <summary>
    /// A plain text report of Chartplanner's and the system's state. A section whose facts cannot
    /// be read on this machine says so, so the rest of the report is still written.
    /// </summary>
    public class CreateDiagnosticsReport : ICreateDiagnosticsReport
    {
        public Stream Create()
        {
            var report = new StringBuilder();
            report.AppendLine($"Chartplanner diagnostics, {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} UTC");
            AppendSection(report, "Chartplanner", () => new ChartplannerDiagnosticsController().Get());
            AppendSection(report, "Operating system", () => new SystemDiagnosticsController().OSController.GetOperatingSystemInformation());
            AppendSection(report, "Memory", () => new SystemDiagnosticsController().RamController.GetRamStatistics());
            return new MemoryStream(Encoding.UTF8.GetBytes(report.ToString()));
        }

        private static void AppendSection(StringBuilder report, string title, Func<object> read)
        {
            report.AppendLine();
            report.AppendLine($"[{title}]");
            try
            {
                var facts = read();
                foreach (var field in facts.GetType().GetFields())
                {
                    report.AppendLine($"{field.Name}: {field.GetValue(facts)}");
                }
            }
            catch (Exception ex)
            {
                report.AppendLine($"not available: {ex.Message}");
            }
        }
    }
}
