/*
 * Imports an NtM package into local storage, given either whole (.ntm) or as one numbered download
 * part. Import dispatches on the extension, and parts are collected in a per-package folder until
 * ZipPartsHelper can assemble them into a whole package. A whole package is extracted into a
 * temporary directory, and its license, T&P notices, database updates and NtM weeks are then
 * imported from there in that order. The optional progress reader gets a message for each step.
 */
using System;
using System.IO;
using System.Linq;
using Dalmefen.Helpers.Utils.Zip;
using Chartplanner.BackgroundTasks;
using static Chartplanner.Helper.Net.Check;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.NTM;
using Chartplanner.Storage;
using Chartplanner.Storage.Locations;

namespace Chartplanner.Services.NtmUpdateService
{
    public class NtmImportUpdateManager : INtmImportUpdateManager
    {
        private readonly IProgressReader _progressReader;

        public NtmImportUpdateManager(IProgressReader progressReader = null)
        {
            _progressReader = progressReader;
        }

        public void Import(string fullFilename)
        {
            // Empty names and missing files are rejected before any progress is reported.
            Argument.IsNotEmpty(fullFilename, nameof(fullFilename));

            if (!File.Exists(fullFilename))
            {
                throw new ArgumentException($"File does not exist ({fullFilename})");
            }

            _progressReader?.SetMessage($"Importing {Path.GetFileName(fullFilename)}");
            
            // Lower-casing makes the checks case-insensitive. For example, pkg.NTM gives .ntm and
            // is imported whole. pkg.ntm.003 gives .003, which starts with .0, and the name ends
            // in .ntm.003, so it is a part. pkg.zip reaches the exception.
            var ext = Path.GetExtension(fullFilename).ToLower();
            if (ext == ".ntm")
            {
                ImportFullNtmFile(fullFilename);
                return;
            }
            if (ext.StartsWith(".0") && fullFilename.ToLower().EndsWith($".ntm{ext}"))
            {
                ImportPartFile(fullFilename);      // a download part was given
                return;
            }

            _progressReader?.SetMessage("An error occurred");
            throw new ArgumentException($"Cannot handle extension {ext}");
        }


        /// <summary>
        /// If assembly is not yet possible, the part stays stored and the user is told why, so a
        /// later part can complete the set. On success the assembled package is imported, then it
        /// and the whole parts folder are deleted.
        /// </summary>
        private void ImportPartFile(string fullFilename)
        {
            _progressReader?.SetMessage("Storing the NtM packages part");
            var partsFolder = NtmLocations.GetPartsFolder(fullFilename);
            StorePart(fullFilename, partsFolder);
            _progressReader?.SetMessage("Assembling the parts into an NtM package");
            var parts = new ZipPartsHelper(partsFolder);
            string resultFullname = parts.TryToAssemble();
            if (resultFullname == null)
            {
                var informUser = new UserInteractionFactory().InformUser;
                var informUserRequest = new InformUserRequest
                    {
                        Title = "Information",
                        Message = $"NtM package part was stored but cannot be imported yet; reason: {parts.ResultMessage}"
                    };
                informUser.Inform(informUserRequest);
            }
            else
            {
                ImportFullNtmFile(resultFullname);
                // File.Delete does not throw if the import already removed this file.
                File.Delete(resultFullname);
                Directory.Delete(partsFolder, true);
            }
        }


        private void StorePart(string fullFilename, string partsFolder)
        {
            var localPartName = Path.Combine(partsFolder, Path.GetFileName(fullFilename));
            // Overwrite is allowed, so supplying the same part again replaces the stored copy.
            File.Copy(fullFilename, localPartName, true);
        }


        private void ImportFullNtmFile(String fullFilename)
        {
            // The helper is disposed when the block exits, also when a step throws.
            using (var emptyTempDir = new EmptyTempDirInStorageRootPathHelper())
            {
                _progressReader?.SetMessage("Extracting the NtM package (this can take several minutes ...)");
                _progressReader?.SetPercentageCompleted(0);
                new ZevenZipCompressFiles().Extract(fullFilename, emptyTempDir.dirName, _progressReader);
                _progressReader?.SetPercentageCompleted(100);

                // Only the first *.cplf at the top level is used; if there is none, the license
                // step is skipped.
                var firstLicensesFile = Directory.EnumerateFiles(emptyTempDir.dirName, "*.cplf", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (!String.IsNullOrWhiteSpace(firstLicensesFile))
                {
                    try
                    {
                        _progressReader?.SetMessage("Importing the license");
                        LicenseFactory.Manager.ReplaceOwnLicenseWithContentsOf(firstLicensesFile);
                    }
                    catch (License.Exceptions.LicenseFileTooOldException licfiletooold)
                    {
                        // A license file that is too old is only logged, so the import continues;
                        // other license errors propagate and stop the import.
                        var cpLogger = new LoggingFactory().Controller.CpLogger;
                        cpLogger.Log($"Ignoring: {licfiletooold.Message}");
                    }
                }

                _progressReader?.SetMessage("Importing Temporary and Preliminary Notices");
                new TandPImporter(emptyTempDir.dirName).Import();

                _progressReader?.SetMessage("Importing information into database");
                // Catalog-age messages are suppressed for database updates that come from a
                // package.
                new DbUpdateImporter(emptyTempDir.dirName).Import(_progressReader, ignoreCatalogAgeMessage: true);

                _progressReader?.SetMessage("Importing NtM weeks");
                new NtmWeeksImporter(emptyTempDir.dirName).Import(_progressReader);
            }
            // Runs after the temporary directory is disposed; the temp-path controller deletes the
            // package only if it is a Chartplanner temp file.
            new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(fullFilename);
            _progressReader?.SetMessage("");
        }
    }
}
