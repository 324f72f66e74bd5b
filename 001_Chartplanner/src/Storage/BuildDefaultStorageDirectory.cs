/*
 * Prepares storage files. The database shipped beside the executing assembly is copied into place
 * when none exists. The bundled Stylesheets.ntm package is imported silently when the stylesheet
 * folder is missing or its cautionary_note.xsl lacks a magentaNote test. CopyDefaultFiles saves
 * global settings in every case.
 */
namespace Chartplanner.Storage
{
    using System.IO;
    using System.Reflection;

    using Chartplanner.Helper.Utils.MAPI;
    using Chartplanner.Services.NtmUpdateService;
    using Chartplanner.Storage.Locations;
    using Manager.DatabaseManager;
    using Manager.Settings;

    public class BuildDefaultStorageDirectory
    {
        public static void CopyDefaultDatabaseFiles()
        {
            // Create new database (startup) if no database exists yet.
            if (!File.Exists(DatabaseConnectionManager.DatabaseFullFileName))
            {
                // File.Copy is called without overwrite, but the check above guarantees the target
                // is absent.
                File.Copy(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DatabaseConnectionManager.DatabaseFileName), DatabaseConnectionManager.DatabaseFullFileName);
            }
        }

        public static void CopyDefaultFiles()
        {
            if (!IO.DirectoryExists(NtmLocations.StylesheetFolder))
            {
                var ntmImportFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Stylesheets.ntm";
                new NtmUpdateServiceFactory().NtmImportUpdateManagerSilent.Import(ntmImportFile);
            }
            else
            {
                // The short-circuit reads the file only when it exists. A stylesheet without the
                // magentaNote test triggers the same import as a missing folder.
                if (!IO.FileExists(NtmLocations.StylesheetFolder + "\\cautionary_note.xsl") ||
                    !IO.FileRead(NtmLocations.StylesheetFolder + "\\cautionary_note.xsl").Contains("@magentaNote = &apos;yes&apos;"))
                {
                    var ntmImportFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Stylesheets.ntm";
                    new NtmUpdateServiceFactory().NtmImportUpdateManagerSilent.Import(ntmImportFile);
                }
            }
            GlobalSettingsManager.Save();
        }
    }
}
