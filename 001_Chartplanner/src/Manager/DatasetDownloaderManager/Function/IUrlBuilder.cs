/*
 * Builds a Uri from a URL type and one string argument.
 */
using System;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public enum UrlType
    {
        DataSubscriptionsList,
        IndexList,
        File,
        ReportDatasetEventAtShip
    }

    public interface IUrlBuilder
    {
        Uri Get(UrlType urlType, string argument);
    }
}
