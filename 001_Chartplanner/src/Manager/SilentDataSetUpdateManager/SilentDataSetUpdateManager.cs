/*
 * Runs a headless dataset update driven by command-line arguments and reports an integer result
 * code instead of showing any UI. Update calls ProcessArguments, then DoDownload, then
 * UpdateTargetDir, and stops at the first step whose code is not zero. The first two steps fill
 * the dataset list and the optional target directory, and the later steps read them. The
 * constructor swaps in an answerer that logs every question and replies Yes, so prompts raised
 * during the run never wait for a person. Progress from the download and export goes to the log
 * through the nested Progress class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net;
using Chartplanner.Helper.Utils;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.License;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.EncDatasetExportManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager.SilentDataSetUpdateManager
{
    internal class SilentDataSetUpdateManager
    {
        /// <summary>
        /// Shared by the download and export steps so that both report through the same percentage
        /// filter.
        /// </summary>
        private readonly IProgressReader _progress = new Progress();

        /// <summary>
        /// Dataset names taken from the argument that follows the update flag, split on spaces. Set
        /// by ProcessArguments and read by the later steps.
        /// </summary>
        private string[] _dataSetsToUpdate;

        /// <summary>
        /// Optional export directory. When it stays empty, Update skips the export step.
        /// </summary>
        private string _dataSetTargetDir;

        public SilentDataSetUpdateManager()
        {
            DoLog("CP-1113: Init silent dataset update");
            DoLog(string.Format("Servicing ship: {0}-{1}", LicenseFactory.Manager.CurrentLicense.ShipName,
                LicenseFactory.Manager.CurrentLicense.ShipId));
            // From here on, questions asked through IAskUser are logged and answered Yes instead
            // of opening a dialog.
            BaseFactory.RegisterInstance<IAskUser>(new SilentAskUserHandler(), true);
            Result = 0;
        }

        public int Result { get; private set; }

        /// <summary>
        /// Stores the code in Result and treats only zero as success, so a failing step's code is
        /// what Update returns.
        /// </summary>
        private bool RunsSuccessfully(int result)
        {
            Result = result;
            return Result == 0;
        }

        internal int Update(string[] args)
        {
            DoLog("CP-1113: Starting silent dataset update");
            try
            {
                // Steps run in a fixed order because the download and export both need the fields
                // that argument parsing sets.
                if (!RunsSuccessfully(ProcessArguments(args))) return Result;
                if (!RunsSuccessfully(DoDownload())) return Result;
                // Without a target directory the method returns the download's result.
                if (!string.IsNullOrWhiteSpace(_dataSetTargetDir))
                    Result = UpdateTargetDir();
            }
            catch (Exception e)
            {
                DoLog("Error in ProcessArguments: " + e.ExceptionToString());
                return Defines.ERROR_CODE;
            }

            DoLog("CP-1113: Finished silent dataset update");
            return Result;
        }

        private int ProcessArguments(string[] args)
        {
            try
            {
                _dataSetsToUpdate = null;
                // The flag is matched ignoring case, so differently cased spellings of the same
                // flag are all accepted.
                var index = Array.FindIndex(args,
                    arg => arg.Equals(Defines.CommandLineParamSilentDataSetUpdate,
                        StringComparison.InvariantCultureIgnoreCase));
                if (index == -1)
                {
                    DoLog("No silent dataset update command found");
                    return Defines.ERROR_CODE;
                }

                // The value after the flag holds the names. For example, "A B  C" gives three
                // entries because empty pieces are dropped. If the flag is the last argument,
                // indexing past the array throws, and the catch returns the argument error code.
                _dataSetsToUpdate = args[index + 1].Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                if (_dataSetsToUpdate.Length == 0)
                {
                    DoLog("No datasets to update");
                    return Defines.ERROR_NO_DATASET_PROVIDED_CODE;
                }

                // The target-directory flag is optional and is matched ignoring case like the
                // update flag.
                var exportParamIndex = Array.FindIndex(args,
                    arg => arg.Equals(Defines.CommandLineParamSilentDataSetUpdateTargetDir,
                        StringComparison.InvariantCultureIgnoreCase));
                if (exportParamIndex > -1)
                {
                    _dataSetTargetDir = args[exportParamIndex + 1];
                    // A relative path is resolved against the current directory only for this
                    // existence check. The stored value keeps the text exactly as it was given.
                    var fullPath = Path.GetFullPath(_dataSetTargetDir);
                    if (!Directory.Exists(fullPath))
                    {
                        DoLog("The given target dir is not valid: " + fullPath);
                        return Defines.ERROR_INVALID_TARGET_DIR;
                    }
                }

                DoLog("DataSet target dir: " + _dataSetTargetDir);
            }
            catch (Exception e)
            {
                DoLog("Error in ProcessArguments: " + e.ExceptionToString());
                return Defines.ERROR_ARGUMENT_EXCEPTION_CODE;
            }

            return Defines.SUCCESS_CODE;
        }

        private int DoDownload()
        {
            DoLog("Starting download for " + string.Join(", ", _dataSetsToUpdate));
            try
            {
                // A default CancellationToken is never cancelled, so the download either finishes
                // or throws.
                var token = new CancellationToken();
                var pauseToken = new PauseToken();
                var datasetmanagerfactory = new DatasetManagerFactory(_progress,
                    GlobalSettingsManager.GetSetting(s => s.DatemadirectWcfRestService), token, pauseToken);
                // The ship id comes from the current license, and the retry mode passed here
                // governs how web failures are retried.
                datasetmanagerfactory.Controllers.DatasetDownloader.UpdateDataSets(
                    LicenseFactory.Manager.CurrentLicense.ShipId, WebRetryMode.AutoRetryPeriodOnlyOnce,
                    _dataSetsToUpdate);
            }
            catch (Exception e)
            {
                DoLog("Error in DoDownload: " + e.ExceptionToString());
                return Defines.ERROR_CODE;
            }

            DoLog("download part finished");
            return Defines.SUCCESS_CODE;
        }

        private int UpdateTargetDir()
        {
            DoLog("Starting silent dataset update target dir");
            try
            {
                if (string.IsNullOrWhiteSpace(_dataSetTargetDir))
                {
                    DoLog("The target dir is not set. Will not update.");
                    return Defines.ERROR_NO_TARGET_SPECIFIED;
                }

                var token = new CancellationToken();
                var pauseToken = new PauseToken();
                IExportDatasetToEncPath exportDatasetToEncPath =
                    new EncExportDatasetManagerFactory().ExportdatasetToEncPath;
                // Datasets are exported one after another into the same directory. An exception on
                // one dataset stops the loop, and the remaining datasets are not exported.
                foreach (var ds in _dataSetsToUpdate)
                {
                    exportDatasetToEncPath.ExportDatasetToEncDataPath(ds, _dataSetTargetDir,
                        LicenseFactory.Manager.CurrentLicense.ShipId, _progress, token, pauseToken);
                    _progress.SetMessage("Export " + ds + " to " + _dataSetTargetDir + " completed");
                    // Reporting 100 after each dataset is logged only when the previous stored
                    // value differed.
                    _progress.SetPercentageCompleted(100);
                }
            }
            catch (Exception e)
            {
                DoLog("Error in UpdateTargetDir: " + e.ExceptionToString());
                return Defines.ERROR_CODE;
            }

            DoLog("Finished silent dataset update target dir");
            return Defines.SUCCESS_CODE;
        }

        private static void DoLog(string message)
        {
            // A new logging factory is created on every call, so this static helper can also be
            // used from the nested classes.
            new LoggingFactory().Controller.CpLogger.Log(message);
        }

        /// <summary>
        /// Passes messages straight to the log but logs a percentage only when it differs from the
        /// last one seen. For example, 0, 10, 10, 20 logs "10" and "20", because the stored value
        /// starts at 0.
        /// </summary>
        private class Progress : IProgressReader
        {
            private int percentageStored;

            public void SetMessage(string message)
            {
                DoLog(message);
            }

            public void SetPercentageCompleted(int percentage)
            {
                if (percentage != percentageStored)
                {
                    percentageStored = percentage;
                    DoLog(percentage.ToString());
                }
            }
        }

        /// <summary>
        /// Non-interactive answerer registered by the constructor. It logs each prompt's title and
        /// text and always replies Yes.
        /// </summary>
        private class SilentAskUserHandler : IAskUser
        {
            public DialogResultEnum Question(string title, string question, bool showCancel = false,
                bool displayShow = false)
            {
                DoLog(title + " " + question);
                return DialogResultEnum.Yes;
            }

            /// <summary>
            /// The timeout and the fallback answer are not used. The reply is Yes at once.
            /// </summary>
            public DialogResultEnum QuestionForLimitedTime(TimeSpan time, DialogResultEnum answerWhenLimited,
                string title, string question,
                bool showCancel = false, bool displayShow = false)
            {
                DoLog(title + " " + question);
                return DialogResultEnum.Yes;
            }

            /// <summary>
            /// Only logs the prompt. None of the choice actions is invoked.
            /// </summary>
            public void ShowDynamicQuestion(string title, string message, IDictionary<string, Action> choices)
            {
                DoLog(title + " " + message);
            }
        }
    }
}
