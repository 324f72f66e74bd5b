/*
 * Extracts a dataset, reports 5% progress before and 100% after, and returns the value from
 * ExtractDataset.Extract unchanged.
 */
namespace Chartplanner.Manager.DatasetDownloaderManager.Controller
{
    class DatasetExtractor : FunBase, IDatasetExtractor
    {
        public DatasetExtractor(DatasetManagerFactory factory) : base(factory)
        {
        }

        public string Extract(string datasetName)
        {
            factory.ProgressReporter?.SetPercentageCompleted(5);
            factory.ProgressReporter?.SetMessage("Extracting dataset");
            var extractDataset = factory.Functions.ExtractDataset.Extract(datasetName);
            factory.ProgressReporter?.SetPercentageCompleted(100);
            factory.ProgressReporter?.SetMessage("Done extracting dataset");
            return extractDataset;
        }

    }
}
