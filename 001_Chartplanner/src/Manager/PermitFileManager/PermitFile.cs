/*
 * Loads a permit file by asking each reader in turn (ARCS, then ENC, then ENP) whether it
 * recognises the file, and adds the permits from the first reader that does to the model. A file
 * that no reader accepts is ignored without notice.
 */
using Chartplanner.Model;
using System.Collections.Generic;
using System.IO;

namespace Chartplanner.Manager.PermitFileManager
{
    public class PermitFile
    {
        private readonly List<IPermitFile> _readPermitProviders;
        private readonly IPermitFile _permitFileImplementation;
        private readonly IPermitFile ArcsPermit = new ArcsPermit();
        private readonly IPermitFile EncPermit = new EncPermit();
        private readonly IPermitFile EnpPermit = new EnpPermit();

        public PermitFile()
        {
            // This list order is the order of detection, so it decides which reader wins when
            // several would accept a file.
            _readPermitProviders = new List<IPermitFile>() { ArcsPermit, EncPermit, EnpPermit };
        }

        public void Read(string fileName, IMainModel model)
        {
            // A missing file throws before any reader is asked.
            if (!File.Exists(fileName)) throw new FileNotFoundException("Could not load file, file not found", fileName);

            foreach (IPermitFile permitFile in _readPermitProviders)
            {
                if (permitFile.CheckFile(fileName))
                {
                    model.AddPermits(permitFile.Open(fileName, model), true);
                    // Stops after the first match, so a file is never read by two readers.
                    break;
                }
            }
        }
    }
}
