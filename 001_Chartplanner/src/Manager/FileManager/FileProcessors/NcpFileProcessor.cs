/*
 * Reads an .ncp file as a permit file into the main model while visual updates are suspended, then
 * switches the main window to its charts tab.
 */
using Chartplanner.Manager.PermitFileManager;
using Chartplanner.Mapping;
using Chartplanner.Model;
using System.Linq;
using System.Windows;

namespace Chartplanner.Manager.FileManager.FileProcessors
{

    class NcpFileProcessor : IFileProcessor
    {
        readonly IMainModel _mainModel;

        public NcpFileProcessor(IMainModel mainModel)
        {
            _mainModel = mainModel;
        }

        public void ProcessFile(string path)
        {
            using (new VisualActionsSuspender())
                new PermitFile().Read(path, _mainModel);

            // When no main window is open the tab switch is skipped; the read has already
            // happened.
            var window = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (window != null)
                window.TabControlMain.SelectedValue = window.ChartsTab;
        }
    }
}
