/*
 * Reports a dataset event, currently only Downloaded, for a ship, with the dataset timestamp and
 * the event time in UTC.
 */
using Chartplanner.Helper.Net;
using Serilog;
using System;


namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public enum DatasetEventEnum
    {
        Downloaded = 1
    }

    internal interface IReportDatasetEventAtShip
    {
        void Report(int shipId, string dataset, DateTime datasetTimeStamp, DatasetEventEnum datasetEvent, DateTime eventTimeUtc);
    }
}
