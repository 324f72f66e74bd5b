/*
 * Identifies a dataset folder by its marker files. A MEDIA.TXT starting with "PMWK" gives
 * "ENCDVD", one starting with "GBWK" gives "AVCSDVD", and a SERIAL.AIO file gives "AVCSAIOCD";
 * anything else throws.
 */
using System.IO;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class GetDatasetIdFromDirectory : IGetDatasetIdFromDirectory
    {
        public string Get(string datasetDirectory)
        {
            if (File.Exists(Path.Combine(datasetDirectory, "MEDIA.TXT")))
            {
                if (File.ReadAllText(Path.Combine(datasetDirectory, "MEDIA.TXT")).StartsWith("PMWK"))
                {
                    return "ENCDVD";
                }
                if (File.ReadAllText(Path.Combine(datasetDirectory, "MEDIA.TXT")).StartsWith("GBWK"))
                {
                    // AVCS search
                    return "AVCSDVD";
                }
            }
            else if (File.Exists(Path.Combine(datasetDirectory, "SERIAL.AIO")))
            {
                return "AVCSAIOCD";
            }

            // This is also reached when MEDIA.TXT exists but starts with neither prefix, because
            // SERIAL.AIO is not checked in that case.
            throw new DatasetDownloaderException("The directory " + datasetDirectory +
                                                 " is not a Dataset Directory.");
        }
    }
}
