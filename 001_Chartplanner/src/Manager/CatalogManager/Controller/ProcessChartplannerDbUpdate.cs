/*
 * Imports a Chartplanner catalog update, either fetched from the update service or read from a
 * package file already on disk. The service path builds a request from the current license, the
 * MAC address, the application name and version, the catalog type and the last update date. It
 * downloads the returned package to a temp file and hands that file to the file path, so all
 * validation happens in one place. The file path extracts the update JSON, its MD5 and an optional
 * license, checks the checksum, may replace the license, deserializes the update and checks it
 * against the installed catalog type and date. Only then does it write the update to the database
 * under a lock with a backup. ApplicationInformation.LastCatalogUpdate is both the lower bound for
 * accepting an update and the value a successful import moves forward.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Json;
using Chartplanner.BackgroundTasks;
using Chartplanner.ChartplannerUpdateService;
using Chartplanner.Helper.Net.String;
using Chartplanner.License;
using Chartplanner.License.Exceptions;
using Chartplanner.Manager.ApplicationManager;
using Chartplanner.Manager.BackupManager;
using Chartplanner.Manager.CatalogManager.DomainEntities;
using Chartplanner.Manager.CatalogManager.Validators;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Storage;
using DateTimeHelpers = Dalmefen.Shared.Net.DateTimeHelpers.DateTimeUtils;

namespace Chartplanner.Manager.CatalogManager.Controller
{
    /// <summary>
    /// Progress calls all go through ?. because the reporter is optional. The confirmation callback
    /// is consulted only when an update's catalog type differs from the installed one.
    /// </summary>
    public class ProcessChartplannerDbUpdate
    {
        private readonly IProgressReader? _progressReporter;
        private readonly IConfirmSwitchOverToAnotherCatalogType _confirmSwitchOverToAnotherCatalogType;

        public ProcessChartplannerDbUpdate(
            IConfirmSwitchOverToAnotherCatalogType confirmSwitchOverToAnotherCatalogType,
            IProgressReader? progressReporter = null)
        {
            _progressReporter = progressReporter;
            _confirmSwitchOverToAnotherCatalogType = confirmSwitchOverToAnotherCatalogType;
        }

        /// <summary>
        /// Online entry point; it performs no checks of its own beyond the service result, because
        /// it ends by calling the file overload.
        /// </summary>
        public void Process(IChartplannerUpdateService wcfClient)
        {
            _progressReporter?.SetMessage("Requesting update");

            var systemInformationHelpers = SystemInformationFactory.Controllers;

            // Save System Infomation for update
            systemInformationHelpers.SaveSystemInformation.Save(LicenseFactory.Manager.CurrentLicense.ShipId);

            var appCurrentAssemblyName = ApplicationInformation.AssemblyName;


            var macAddress = systemInformationHelpers.GetMacAddress.Get();

            // Do the update-request
            var updateRequest = new ChartplannerDbUpdatesVersion6Request
            {
                ShipId = LicenseFactory.Manager.CurrentLicense.ShipId,
                ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey,
                MacAddress = macAddress,
                Application = new ApplicationInfo
                {
                    Version = appCurrentAssemblyName.Version,
                    Name = appCurrentAssemblyName.Name
                },
                CatalogType = new EncCatalogTypeFactory().EncCatalogType.Get,
                FromDate = ApplicationInformation.LastCatalogUpdate,
                MaximumPackageSize = 0,
            };

            // The request asks for changes since ApplicationInformation.LastCatalogUpdate, which
            // is the same date UpdateAllowed later checks the package against.
            var updateResponse = wcfClient.GetChartplannerDbUpdatesVersion6(updateRequest);

            // Only Failure is treated as an error; any other result is taken to carry a usable
            // DownloadUrl and Length.
            if (updateResponse.ResponseResult == ResponseVersion6Result.Failure)
            {
                throw new System.Exception(updateResponse.ResultMessage);
            }

            var fileDestination = new TempPathFactory().TempPathController.GetTempFileName() + ".cpupdate";

            new DownloadHandlerV2Factory()
                .DownloadHandler.Download(updateResponse.DownloadUrl, updateResponse.Length, fileDestination,
                    _progressReporter);

            Process(fileDestination);
        }

        /// <summary>
        /// ignoreCatalogAgeMessage only silences the user messages for a date mismatch; such an
        /// update is still rejected.
        /// </summary>
        public void Process(string fileName, bool ignoreCatalogAgeMessage = false)
        {
            ExtractCatalogUpdate(fileName, out var catalogUpdateJson, out var catalogUpdateMd5, out var cpLicenseFileContents);

            // The checksum is verified before the license import and deserialization, so a package
            // whose JSON does not match its MD5 changes nothing.
            CatalogUpdateFactory.Validators.ValidateChartplannerUpdatePackage.ValidateChecksum(catalogUpdateJson, catalogUpdateMd5);

            // The license file is optional in the package; ExtractCatalogUpdate sets this to null
            // when none is present.
            if (cpLicenseFileContents != null)
            {
                try
                {
                    _progressReporter?.SetMessage("Importing the license");
                    // Only LicenseFileTooOldException is swallowed and logged; any other license
                    // error propagates and stops the import before the database is touched.
                    LicenseFactory.Manager.ReplaceOwnLicenseWith(cpLicenseFileContents);
                }
                catch (LicenseFileTooOldException e)
                {
                    new LoggingFactory().Controller.CpLogger.Log("Ignoring: " + e.Message);
                }
            }

            var chartplannerUpdates = Deserialize(catalogUpdateJson);

            bool isAllowed = UpdateAllowed(chartplannerUpdates, ignoreCatalogAgeMessage, out var switchingToOtherSupplier);
            if (isAllowed)
            {
                DoProcess(chartplannerUpdates, switchingToOtherSupplier);
            }

            // Runs whether or not the update was applied, because a rejected update returns false
            // instead of throwing.
            _progressReporter?.SetMessage(string.Empty);
        }

        /// <summary>
        /// Returns false, without throwing, when the user declines a catalog switch or the update's
        /// date window does not fit. It throws IncorrectCatalogException for a partial update of a
        /// different catalog type. switchingToOtherSupplier is true only for a confirmed full
        /// catalog of the other type.
        /// </summary>
        private bool UpdateAllowed(
            ChartplannerUpdates chartplannerUpdates,
            bool ignoreCatalogAgeMessage,
            out bool switchingToOtherSupplier)
        {
            switchingToOtherSupplier = false;

            _progressReporter?.SetMessage("Verifying the catalog update type and date");

            var currentDbEncType = new EncCatalogTypeFactory().EncCatalogType;
            // Only the update's EncType is lowercased, so a match requires DbType to be lower case
            // already.
            if (chartplannerUpdates.EncType.ToLower() != currentDbEncType.DbType)
            {
                // Any type other than avcs is shown to the user as ENC.
                var importCatalogType = chartplannerUpdates.EncType.ToLower() == "avcs" ? "AVCS" : "ENC";
                if (!chartplannerUpdates.FullCatalog)
                {
                    throw new IncorrectCatalogException(
                        $"Cannot import a partial {importCatalogType} catalog update in an {currentDbEncType.DisplayName} Chartplanner version.");
                }

                if (!_confirmSwitchOverToAnotherCatalogType.Confirm(
                    $"Do you want to change your catalog from {currentDbEncType.DisplayName} to {importCatalogType}?\r\nDo this only when explicitly instructed by Dalmefen."))
                {
                    _progressReporter?.SetMessage("Catalog update was cancelled");
                    return false;
                }

                switchingToOtherSupplier = true;
            }

            // Date checks are skipped on a switch, since a confirmed full catalog of the other
            // type is applied regardless of its dates.
            if (!switchingToOtherSupplier)
            {
                var appLastCatalogUpdate = ApplicationInformation.LastCatalogUpdate;

                // Example: the catalog is current up to day 10. An update covering days 3 to 8
                // ends before that and is rejected here. An update covering days 12 to 15 starts
                // after day 10 and is rejected below as leaving a gap. An update covering days 9
                // to 15 passes both checks.
                if (chartplannerUpdates.TillDate < appLastCatalogUpdate)
                {
                    if (!ignoreCatalogAgeMessage)
                    {
                        var message = $"This update cannot be processed because it is an older update, wich updates until {chartplannerUpdates.TillDate:yyyy-MM-dd HH:mm:ss}. "
                                      + $"Your Chartplanner is already updated until {appLastCatalogUpdate:yyyy-MM-dd HH:mm:ss}. "
                                      + "You can request for a new catalog update or NtM update in the [Dashboard] tab.";

                        new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                        {
                            Title = "The catalog update was skipped",
                            Message = message
                        });

                        _progressReporter?.SetMessage(message);
                    }

                    return false;
                }

                if (chartplannerUpdates.FromDate > appLastCatalogUpdate)
                {
                    if (!ignoreCatalogAgeMessage)
                    {
                        var message =
                            $"The catalog update cannot be processed because it is dated (from) {chartplannerUpdates.FromDate:yyyy-MM-dd HH:mm:ss} "
                            + $".It is not contiguous to the chartplanner last-update date, dated {appLastCatalogUpdate:yyyy-MM-dd HH:mm:ss}. "
                            + "You can request for a new catalog update or NtM update in the [Dashboard] tab.";

                        new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                        {
                            Message = message,
                            Title = "The catalog update was skipped",
                        });

                        _progressReporter?.SetMessage(message);
                    }

                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Turns the extracted JSON text into a stream so that ReadJson, which also serves stream
        /// callers, can parse it.
        /// </summary>
        private ChartplannerUpdates Deserialize(string catalogUpdate)
        {
            _progressReporter?.SetMessage("Deserializing the update");

            using var memoryStream = catalogUpdate.ToMemoryStream();
            return ReadJson(memoryStream);
        }

        /// <summary>
        /// Expects the archive to contain version6/&lt;catalog type&gt;/dbupdate with a sibling
        /// dbupdate.md5, plus optionally a *.cplf license at the top level. Every out value is set
        /// on success; any failure surfaces as InvalidDataException.
        /// </summary>
        private void ExtractCatalogUpdate(
            string fileName,
            out string catalogUpdate,
            out string catalogUpdateMd5,
            out string? cpLicenseFileContents)
        {
            _progressReporter?.SetMessage("Extracting the catalog update");

            var updateVersion = "version6";
            var encType = (new EncCatalogTypeFactory()).EncCatalogType;

            var dbUpdateFileName = "dbupdate";


            try
            {
                //Unpack file to a temporary folder
                using var emptyTempDirInStorageRootPathHelper = new EmptyTempDirInStorageRootPathHelper();
                new Dalmefen.Helpers.Utils.Zip.ZevenZipCompressFiles().Extract(fileName, emptyTempDirInStorageRootPathHelper.dirName);

                //Create updatefile path + updatefilename
                var dbUpdateFile = Path.Combine(emptyTempDirInStorageRootPathHelper.dirName, updateVersion, encType.Get, dbUpdateFileName);

                var dbUpdateFileMd5 = $"{dbUpdateFile}.md5";
                // If either file is missing for the current type, the package is tried for the
                // other catalog type's folder, chosen from IsAvcs. UpdateAllowed then decides
                // whether that other type may be imported.
                if (!File.Exists(dbUpdateFile) || !File.Exists(dbUpdateFileMd5))
                {
                    // when the update for the current catalog type is absent,
                    // try the update of the other catalog type in the package

                    var dbType = encType.IsAvcs ? "Primar" : "AVCS";
                    dbUpdateFile = Path.Combine(emptyTempDirInStorageRootPathHelper.dirName, updateVersion, dbType, dbUpdateFileName);

                    dbUpdateFileMd5 = $"{dbUpdateFile}.md5";
                    if (!File.Exists(dbUpdateFile) || !File.Exists(dbUpdateFileMd5))
                    {
                        throw new UnsupportedVersionException("Update file is not valid for this Chartplanner dbVersion");
                    }
                }

                _progressReporter?.SetMessage("Verifying the catalog update package checksum");
                //Read actual update and md5 file
                catalogUpdate = File.ReadAllText(dbUpdateFile);
                catalogUpdateMd5 = File.ReadAllText(dbUpdateFileMd5);

                // check for an import file that's embedded in the .cpupdate
                var licFile = Directory.EnumerateFiles(emptyTempDirInStorageRootPathHelper.dirName, "*.cplf", SearchOption.TopDirectoryOnly).FirstOrDefault();
                cpLicenseFileContents = licFile == null ? null : File.ReadAllText(licFile);
            }
            catch (Exception e)
            {
                throw new Validators.InvalidDataException("Cannot extract update file", e);
            }
        }

        /// <summary>
        /// Applies all parts of the update while holding the database lock, with a backup taken
        /// first. Callers must have passed UpdateAllowed, because this method does no type or date
        /// checks.
        /// </summary>
        private void DoProcess(ChartplannerUpdates chartplannerUpdates, bool switchingToOtherSupplier)
        {
            // after an import, chartplanner must be: restarted
            // (so when an exception occurs, the new setting is always set)
            RestartManager.Instance.SetRestartRequired("because a catalog update has been imported.");

            _progressReporter?.SetMessage("Processing publication updates");

            // The lock is held until the method exits, including the rethrow path, because the
            // using scope covers the try and catch.
            using var dbLockHelper = new ChartplannerDatabaseLockHelper();

            try
            {
                // The backup is taken before any repository write. It is removed only after every
                // update step, the catalog type change and the date change have succeeded.
                BackupDatabaseController.Backup();

                CatalogUpdateFactory.Repository.UpdatePublication.Update(
                    chartplannerUpdates.Publications, switchingToOtherSupplier, _progressReporter);
                CatalogUpdateFactory.Repository.UpdateNtms.Update(chartplannerUpdates.Ntms, _progressReporter);
                CatalogUpdateFactory.Repository.UpdateContextualLayers.Update(chartplannerUpdates.ContextualLayers, _progressReporter);
                CatalogUpdateFactory.Repository.UpdateWmsLayers.Update(chartplannerUpdates.WmsLayers, _progressReporter);
                CatalogUpdateFactory.Repository.UpdateThirdPartySw.Update(chartplannerUpdates.ThirdpartySwVersions, _progressReporter);
                CatalogUpdateFactory.Repository.updateChartplannerSw.Update(chartplannerUpdates.LatestChartplannerVersion, _progressReporter);
                // Storing the update's EncType is what makes a confirmed catalog switch take
                // effect. For a normal update this writes back the same type.
                new EncCatalogTypeFactory().EncCatalogType.Set(chartplannerUpdates.EncType);

                // Moving LastCatalogUpdate to TillDate sets the lower bound for the next request
                // and for the next date check.
                ApplicationInformation.LastCatalogUpdate = chartplannerUpdates.TillDate;

                BackupDatabaseController.RemoveBackup();

                _progressReporter?.SetPercentageCompleted(100);
                _progressReporter?.SetMessage(string.Empty);

                RestartManager.Instance.SetRestartRequired("because a catalog update has been imported.");
            }
            catch (Exception)
            {
                // On any failure RemoveBackup is never reached, so the backup stays in place. The
                // restart message tells the user the database will be restored.
                RestartManager.Instance.SetRestartRequired(
                    "because of an error during the catalog update." + Environment.NewLine + Environment.NewLine
                    + "NOTE: The database will be restored during the restart.");

                throw;
            }
        }

        /// <summary>
        /// Deserializes with DataContractJsonSerializer. The update's FromDate and TillDate, and
        /// each publication's AuditDate, are then passed through ConvertToUnspecified before being
        /// compared with or stored alongside the application's own dates.
        /// </summary>
        internal static ChartplannerUpdates ReadJson(Stream updateStream)
        {
            var updateData = (ChartplannerUpdates) new DataContractJsonSerializer(typeof (ChartplannerUpdates))
                .ReadObject(updateStream);

            updateData.FromDate = DateTimeHelpers.ConvertToUnspecified(updateData.FromDate);
            updateData.TillDate = DateTimeHelpers.ConvertToUnspecified(updateData.TillDate);

            foreach (var publication in updateData.Publications)
            {
                publication.AuditDate = DateTimeHelpers.ConvertToUnspecified(publication.AuditDate);
            }

            return updateData;
        }
    }
}
