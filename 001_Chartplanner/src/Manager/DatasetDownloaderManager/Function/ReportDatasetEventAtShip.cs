/*
 * Posts one dataset event for a ship as JSON to a reporting URL, and logs any upload failure
 * instead of throwing it.
 */
using System;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    class ReportDatasetEventAtShip : FunBase, IReportDatasetEventAtShip
    {
        public ReportDatasetEventAtShip(DatasetManagerFactory factory) : base(factory) { }

        public void Report(int shipId, string dataset, DateTime datasetTimeStamp, DatasetEventEnum datasetEvent, DateTime eventTimeUtc)
        {
            // This URL type takes no argument, so null is passed.
            var uri = factory.Functions.UrlBuilder.Get(UrlType.ReportDatasetEventAtShip, null);
            new LoggingFactory().Controller.CpLogger.Log($"Report dateset event: uri={uri} ship={shipId} dataset={dataset} datasetTimeStamp={datasetTimeStamp} datasetEvent={datasetEvent} eventTimeUtc={eventTimeUtc}");
            // Only the upload is inside the try, so a failure while building the URL or writing
            // the first log line still reaches the caller.
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    // The anonymous object's property names become the JSON keys.
                    // JavaScriptSerializer writes the DateTime values in its "\/Date(ms)\/" form
                    // and the enum as its number.
                    var data = new JavaScriptSerializer().Serialize(new {shipId, dataset, datasetTimeStamp, datasetEvent, eventTimeUtc});
                    // UploadData without a method argument sends a POST.
                    client.UploadData(uri, Encoding.UTF8.GetBytes(data));
                }
            }
            catch (Exception ex)
            {
                // failing the report action should not have consequences.
                new LoggingFactory().Controller.CpLogger.Log(ex);
            }
        }
    }
}
