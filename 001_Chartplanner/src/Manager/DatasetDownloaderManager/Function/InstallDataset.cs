/*
 * Runs the install scripts found in a dataset's extract folder. cpexecute.bat runs first with the
 * current rights. runas-cpexecute.bat runs next, with an elevation request unless the process is
 * already an administrator. Each script is waited on until it exits, so they never overlap, and a
 * missing script is simply skipped.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    internal class InstallDataset : FunBase, IInstallDataset
    {
        public InstallDataset(DatasetManagerFactory factory) : base(factory)
        {
        }

        public void Install(string dataset, bool startHidden)
        {
            var extractDir = factory.Functions.GetPathTo.ExtractDir(dataset);

            var fileName = Path.Combine(extractDir, "cpexecute.bat");
            if (File.Exists(fileName))
            {
                Process.Start(new ProcessStartInfo(fileName)
                {
                    WindowStyle = startHidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
                }).WaitForExit();
            }

            fileName = Path.Combine(extractDir, "runas-cpexecute.bat");
            if (File.Exists(fileName))
            {
                var processStartInfo = new ProcessStartInfo(fileName)
                {
                    WindowStyle = startHidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
                };
                // When the process is already elevated, the runas verb is not needed, so the
                // script starts directly with the same rights.
                if (!WeAreAdministrator())
                    processStartInfo.Verb = "runas";

                Process.Start(processStartInfo).WaitForExit();
            }
        }

        private static bool WeAreAdministrator()
        {
            return (new WindowsPrincipal(WindowsIdentity.GetCurrent()))
                .IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
