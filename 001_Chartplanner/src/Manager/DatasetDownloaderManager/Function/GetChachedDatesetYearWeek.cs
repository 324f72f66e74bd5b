/*
 * Reads the year and week of a completed cached dataset from the metadata file that dataset keeps
 * in its root, and returns null when that file is absent.
 */
using System;
using System.IO;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    class GetChachedDatesetYearWeek : FunBase, IGetCachedDatesetYearWeek
    {
        public GetChachedDatesetYearWeek(DatasetManagerFactory factory) : base(factory) {}

        public YearWeek GetYearWeek(string dataset)
        {
            string metafile;
            // The two DVD datasets share the same metadata file name; any dataset id not listed
            // throws ArgumentOutOfRangeException.
            switch (dataset)
            {
                case "AVCSDVD" : 
                    metafile = "media.txt";
                    break;
                case "ENCDVD" :
                    metafile = "media.txt";
                    break;
                case "AVCSAIOCD" :
                    metafile = "serial.aio";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataset));
            }
            string metaFullFilename = Path.Combine(factory.Functions.GetPathTo.CompletedDatasetDirectory(dataset), metafile);
            if (!File.Exists(metaFullFilename))
            {
                // An absent file, such as when no completed copy exists, gives null instead of an
                // exception.
                return null;
            }
            return new GetDataSetWeekNumber().Get(metaFullFilename);
        }
    }

}
