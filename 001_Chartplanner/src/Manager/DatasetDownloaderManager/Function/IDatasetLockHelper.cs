/*
 * Runs the download, export, import, merge or recover work for a named dataset under that
 * operation's locks; the caller passes the work in as an Action.
 */
using System;


namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public interface IDatasetLockHelper
    {
        void DoDownloadWithProperLocks(string datasetName, Action download);
        void DoExportWithProperLocks(string datasetName, Action export);
        void DoImportWithProperLocks(string datasetName, Action import);
        void DoMergeWithProperLocks(string datasetName, Action merge);
        void DoRecoverWithProperLocks(string datasetName, Action recover );
    }
}
