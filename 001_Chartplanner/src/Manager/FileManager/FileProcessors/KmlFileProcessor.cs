/*
 * Loads a KML or KMZ file into the map control, then removes the file if it is one of the
 * application's temporary files.
 */
using Chartplanner.Storage;
using ChartplannerMapping;
using System;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    class KmlFileProcessor : IFileProcessor
    {
        readonly IMappingControl _mappingControl;

        public KmlFileProcessor(IMappingControl mappingControl)
        {
            _mappingControl = mappingControl;
        }

        public void ProcessFile(string path)
        {
            _mappingControl.InvokeLoadKml(new Uri(path));
            new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(path);
        }
    }
}
