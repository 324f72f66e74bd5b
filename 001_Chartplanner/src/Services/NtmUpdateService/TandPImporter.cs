/*
 * Installs the Temporary and Preliminary notices list (tenp.xml, plus an optional tenp.kml) from
 * an extracted package as the in-force list when it is at least as new. The copy runs inside
 * FileInUseHelper, which is given the user-asking interface. The extracted files are deleted
 * afterwards either way.
 */
using System.IO;
using Chartplanner.Helper.Net;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.NTM.Controllers;
using Chartplanner.Storage.Locations;

namespace Chartplanner.Services.NtmUpdateService
{
    internal class TandPImporter
    {
        private readonly string sourceDirectory;

        public TandPImporter(string sourceDirectory)
        {
            this.sourceDirectory = sourceDirectory;
        }

        internal void Import()
        {
            var newXmlFile = System.IO.Path.Combine(sourceDirectory, "NTM", "tenp.xml");
            var newKmlFile = System.IO.Path.Combine(sourceDirectory, "NTM", "tenp.kml");
            var fileHelper = new FileInUseHelper(new UserInteractionFactory().AskUser);
            fileHelper.Do(() =>
                {
                    // Replacement happens when no in-force file exists or its date is earlier than
                    // or equal to the new file's date, so a package with the same date still
                    // overwrites it.
                    if (!File.Exists(NtmLocations.TandPInforceFile) ||
                        new TandPInforceListDate().Get() <= new TandPInforceListDate().Get(newXmlFile) )
                    {
                        // Both old files are removed first, so an old KML never stays beside a new
                        // XML when the package has no KML.
                        NtmLocations.TandPInforceFile.DeleteIfExists();
                        NtmLocations.TandPInforceKmlFile.DeleteIfExists();
                        File.Copy(newXmlFile, NtmLocations.TandPInforceFile, true);
                        // Each replacement marks the application as needing a restart.
                        RestartManager.Instance.SetRestartRequired("because a T&P update has been imported.");
                        if (File.Exists(newKmlFile))
                        {
                            File.Copy(newKmlFile, NtmLocations.TandPInforceKmlFile, true);
                        }
                    }
                });
            // Runs once the helper returns, whether or not the list was replaced.
            newXmlFile.DeleteIfExists();
            newKmlFile.DeleteIfExists();
        }
    }
}
