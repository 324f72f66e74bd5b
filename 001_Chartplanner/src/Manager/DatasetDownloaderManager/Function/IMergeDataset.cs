/*
 * Merges a dataset at a given time, or recovers it.
 */
using System;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IMergeDataset
    {
        void Merge(string dataset, DateTime datasetTime);
        void Recover(string dataset);
    }
}
