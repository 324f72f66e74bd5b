/*
 * Locates stored permit files for each ship and extracts them to a destination folder.
 * PermitFileFactory serves both parts through ServeInstance. GetPermitStorage builds file names in
 * a permits folder under the storage root. ExtractPermitToUSB picks a permit type from the dataset
 * name, asks the storage for that file, and unpacks it with ZevenZipCompressFiles.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.PermitServiceReference;
using static Chartplanner.Storage.IO;
using Dalmefen.Helpers.Utils.Zip;
using System;
using System.IO;

namespace Chartplanner.Manager.FileManager.PermitFileManager.PermitFileFactory
{
    public class PermitFileFactory : BaseFactory
    {
        public IExtractPermitToUsb ExtractPermitToUsb
        {
            get { return ServeInstance(() => new ExtractPermitToUSB()); }
        }

        public IGetPermitStorage GetPermitStorage
        {
            get { return ServeInstance(() => new GetPermitStorage()); }
        }
    }

    internal class GetPermitStorage : IGetPermitStorage
    {
        public string GetDirectory()
        {
            var path = Path.Combine(StorageRootPath, Defines.PermitsPath);
            // CreateDirectory does nothing when the folder already exists, so each call also makes
            // sure the folder is there before returning a path inside it.
            Directory.CreateDirectory(path);
            return path;
        }

        public string GetFullFileName(PermitType permitType, int shipId)
        {
            switch (permitType)
            {
                case PermitType.ADP:
                    // ADP permits are stored as a PDF; for example, ship 1234 gives "1234-ADP
                    // Permits.pdf".
                    return Path.Combine(GetDirectory(), string.Format("{0}-{1}{2}", shipId, "ADP Permits", ".pdf"));
                case PermitType.Enc:
                case PermitType.Avcs:
                case PermitType.S63:
                    // The enum name is embedded in the file name; for example, Avcs for ship 1234
                    // gives "1234-AvcsPermits.zip".
                    return Path.Combine(GetDirectory(), string.Format("{0}-{1}Permits{2}", shipId, permitType, ".zip"));
            }
            // Reached by any permit type not handled in the switch above.
            throw new NotImplementedException(string.Format("No permit file name for {0}", permitType));
        }
    }

    internal class ExtractPermitToUSB : IExtractPermitToUsb
    {
        public void Extract(int shipId, string dataSet, string destinationPath)
        {
            var type = PermitType.Enc;
            // Only these two exact dataset names select AVCS permits. Every other value, including
            // null, falls back to Enc.
            if (dataSet == "AVCSDVD" || dataSet == "AVCSAIOCD")
            {
                type = PermitType.Avcs;
            }

            var file = new PermitFileFactory().GetPermitStorage.GetFullFileName(type, shipId);
            if (!File.Exists(file))
            {
                // Thrown before extraction starts, with a message telling the user to fetch the
                // permits first.
                throw new FileNotFoundException("No permit file found, please download the permits or start downloading the dataset.");
            }

            new ZevenZipCompressFiles().Extract(file, destinationPath, null);
        }
    }
}
