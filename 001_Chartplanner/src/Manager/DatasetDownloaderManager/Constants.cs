/*
 * Upper-cased names of the S-63 control files that CleanExportDrive deletes from an export target;
 * each file name is upper-cased invariantly before comparison.
 */
using System.Collections.Generic;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    [System.Diagnostics.DebuggerStepThrough]
    internal class Constants
    {
        /// <summary>
        /// Only upper-case entries can match, because the lookup uses List.Contains, which compares
        /// case-sensitively.
        /// </summary>
        public static List<string> ImportantS63FilesUpperCased = new List<string>
        {
            "MEDIA.TXT",
            "PRODUCTS.TXT",
            "SERIAL.ENC",
            "SERIAL.AIO",
            "README.TXT",
            "IHO.CRT",
            "IHO.PUB",
            "STATUS.LST",
            "CD_INFO.TXT",
            "CATALOG.031"
        };
    }
}
