/*
 * Imports a text file into the main model and shows the import report in an information dialog,
 * behind "Show details", when the report is not empty.
 */
using Chartplanner.Manager.TextFileManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Storage;
using System.IO;

namespace Chartplanner.Manager.FileManager.FileProcessors
{
    class TxtFileProcessor : IFileProcessor
    {
        readonly IMainModel _mainModel;

        public TxtFileProcessor(IMainModel mainModel)
        {
            _mainModel = mainModel;
        }

        public void ProcessFile(string path)
        {
            string text = File.ReadAllText(path);

            // An empty file skips both the import and the dialog, but the temp-file cleanup at the
            // end still runs.
            if (!string.IsNullOrEmpty(text))
            {
                text = ImportText.Import(text, _mainModel);
            }

            // At this point text holds the report ImportText returned, not the file contents.
            if (!string.IsNullOrEmpty(text))
            {
                IInformUser inform = new UserInteractionFactory().InformUser;
                var informUserRequest = new InformUserRequest
                {
                    Title = "Import complete",
                    Message = "Import done. Click 'Show details' for more information",
                    Details = text
                };
                inform.Inform(informUserRequest, null);
            }
            new TempPathFactory().TempPathController.DeleteFileIfItIsAChartplannerTempFile(path);
        }
    }
}
