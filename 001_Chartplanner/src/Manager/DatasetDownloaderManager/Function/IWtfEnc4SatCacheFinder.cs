/*
 * Finds Enc4Sat DVD cache directories and returns them as a sequence.
 */
using System.Collections.Generic;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    internal interface IWtfEnc4SatCacheFinder
    {
        IEnumerable<string> GetDvdCacheDirs();
    }
} 
