/*
 * Reads an order file into the main model while visual actions and map route-change handling are
 * suspended. The file is deleted afterwards if it is an application temp file.
 */
using Chartplanner.License;
using Chartplanner.License.Exceptions;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Mapping;
using Chartplanner.Model;
using Chartplanner.Storage;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    class DofFileProcessor : IFileProcessor
    {
        private readonly IMainModel _mainModel;
        private readonly ChartplannerMapping.IMappingControl _mappingControl;

        public DofFileProcessor(IMainModel mainModel, ChartplannerMapping.IMappingControl mappingControl)
        {
            _mainModel = mainModel;
            _mappingControl = mappingControl;
        }

        public void ProcessFile(string path)
        {
            try
            {
                using (new VisualActionsSuspender())
                {
                    // Set before reading, so the route changes made by ReadDofFile.Read are not
                    // handled by the mapping control while they are applied.
                    _mappingControl.RouteChangesAreSuspended = true;
                    ReadDofFile.Read(path, _mainModel);
                    // This sits inside the try, so a file whose read throws is kept rather than
                    // deleted.
                    new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(path);
                }
            }
            finally
            {
                // Cleared even when reading throws, so the map does not stay with route changes
                // suspended.
                _mappingControl.RouteChangesAreSuspended = false;
            }
        }
    }
}
