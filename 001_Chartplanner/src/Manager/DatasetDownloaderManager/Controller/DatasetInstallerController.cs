/*
 * Extracts a dataset and passes the result to InstallDataset. Progress is reported at 5%, 45% and
 * 100%, and for four installer datasets the progress messages are worded for installation.
 */
using System.Collections.Generic;

namespace Chartplanner.Manager.DatasetDownloaderManager.Controller
{
    class DatasetInstallerController: FunBase, IDatasetInstallerController
    {
        public DatasetInstallerController(DatasetManagerFactory factory) : base(factory)
        {
        }

        public void Install(string dataset, bool startHidden = true)
        {
            // The dataset names are compared exactly, so different casing gets the extraction
            // wording. The steps are the same either way.
            var isInstaller = new List<string> { "ADPSW", "DBookshelfSW", "DLogSW", "ENPSW" }.Contains(dataset);
            var extracting = isInstaller ? "Preparing installation" : "Extracting files";
            var moving = isInstaller ? "Waiting for the installer to finish" : "Moving files";
            var done = isInstaller ? "Installation completed" : "Completed";
            factory.ProgressReporter?.SetPercentageCompleted(5);
            factory.ProgressReporter?.SetMessage(extracting);
            var extractDataset = factory.Functions.ExtractDataset.Extract(dataset);
            factory.ProgressReporter?.SetPercentageCompleted(45);
            factory.ProgressReporter?.SetMessage(moving);
            factory.Functions.InstallDataset.Install(extractDataset, startHidden);
            factory.ProgressReporter?.SetMessage(done);
            factory.ProgressReporter?.SetPercentageCompleted(100);
        }
    }
}
