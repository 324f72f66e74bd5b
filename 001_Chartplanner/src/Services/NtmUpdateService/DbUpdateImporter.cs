/*
 * Applies every *.cpupdate file lying directly in a given directory to the Chartplanner database,
 * deleting each one after it is processed. Each file gets its own ProcessChartplannerDbUpdate,
 * which receives the optional progress reader and the catalog-age flag.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Chartplanner.BackgroundTasks;
using static Chartplanner.Helper.Net.Check;
using Chartplanner.Manager.CatalogManager.Controller;

namespace Chartplanner.Services.NtmUpdateService
{
    internal class DbUpdateImporter
    {
        private readonly string sourceDirectory;

        public DbUpdateImporter(string sourceDirectory)
        {
            this.sourceDirectory = sourceDirectory;
        }


        internal void Import(IProgressReader progressReporter = null, bool ignoreCatalogAgeMessage = false)
        {
            foreach (var availableDbUpdate in AvailableDbUpdates())
            {
                var processDatabaseUpdate = new ProcessChartplannerDbUpdate(new DontSwitchCatalogType(), progressReporter);
                processDatabaseUpdate.Process(availableDbUpdate, ignoreCatalogAgeMessage);
                // Deletion follows a completed Process call; if Process throws, this file and the
                // remaining ones stay and the exception reaches the caller.
                File.Delete(availableDbUpdate);
            }
        }


        private IEnumerable<string> AvailableDbUpdates()
        {
            // ToList reads the whole listing before anything is yielded, so the deletions Import
            // makes during iteration cannot disturb the directory enumeration.
            var dbUpdates = Directory.EnumerateFiles(sourceDirectory, "*.cpupdate", SearchOption.TopDirectoryOnly).ToList();
            foreach (var dbUpdate in dbUpdates)
            {
                yield return dbUpdate;
            }
        }
    }
}
