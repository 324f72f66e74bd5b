/*
 * Turns an internal dataset identifier into a display name for the downloader, passing
 * unrecognised identifiers through unchanged.
 */
using System;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    class DatasetFriendlyName
    {
        public static string Convert(string dataset)
        {
            switch (dataset)
            {
                case "ADPSW":
                    return "ADP Software";
                case "AVCSAIOCD":
                    return "AIO Data";
                case "AVCSDVD":
                case "ENCDVD":
                    return "ENC Data";
                case "DBookshelfSW":
                    return "D-Bookshelf Software";
                case "DLogSW":
                    return "D-Log Software";
                case "EnpPublications":
                    return "e-NP Publications";
                case "ENPSW":
                    return "e-NP Software";
                case "NtmPluginDataset":
                    return "Digital NtMs";
            }

            // Any identifier not matched above is returned as is; a null argument matches no case
            // and so comes back as null.
            return dataset;
        }
    }
}
