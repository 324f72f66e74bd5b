/*
 * Builds service URIs by appending a fixed path segment, and for three of the types the argument,
 * to factory.BaseUrl. For example, DataSubscriptionsList with argument "123" gives BaseUrl
 * followed by "/dataindexes/123".
 */
using System;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class UrlBuilder : FunBase, IUrlBuilder
    {
        public UrlBuilder(DatasetManagerFactory factory) : base(factory)
        {
        }

        public Uri Get(UrlType urlType, string argument)
        {
            switch (urlType)
            {
                case UrlType.DataSubscriptionsList:
                    // The argument is concatenated as given. An empty string also throws
                    // ArgumentNullException.
                    if (string.IsNullOrEmpty(argument))
                    {
                        throw new ArgumentNullException(nameof(argument));
                    }

                    return new Uri(factory.BaseUrl + "/dataindexes/" + argument);

                case UrlType.IndexList:
                    if (string.IsNullOrEmpty(argument))
                    {
                        throw new ArgumentNullException(nameof(argument));
                    }

                    return new Uri(factory.BaseUrl + "/enc4sat2dataindex/" + argument);

                case UrlType.File:
                    if (string.IsNullOrEmpty(argument))
                    {
                        throw new ArgumentNullException(nameof(argument));
                    }

                    return new Uri(factory.BaseUrl + "/enc4sat2/" + argument);

                case UrlType.ReportDatasetEventAtShip:
                    // The argument is ignored for this type and may be null.
                    return new Uri(factory.BaseUrl + "/ReportDatasetEventAtShip");

                default:
                    // Any other UrlType value throws, with the parameter name "urlType" as the
                    // message.
                    throw new ArgumentException(nameof(urlType));
            }
        }
    }
}
