/*
 * Wraps the WPF SaveFileDialog behind request and response objects. A request carries dialog
 * options, defaulting to the first filter and to restoring the directory. The controller copies
 * these onto a new dialog, shows it modally, and returns whether the user confirmed, together with
 * the chosen file name and filter index.
 */
using Microsoft.Win32;

namespace Chartplanner.Utils.IO
{
    public class SaveFileDialogRequest
    {
        public SaveFileDialogRequest()
        {
            // FilterIndex is one-based, so 1 selects the first filter.
            FilterIndex = 1;
            RestoreDirectory = true;
        }

        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public int FilterIndex { get; set; }

        public bool RestoreDirectory { get; set; }

        public string FileName { get; set; }
    }

    public class SaveFileDialogResponse
    {
        public SaveFileDialogResponse(bool runSucceessful, string selectedFileName, int filterIndexSelected)
        {
            RunSuccessful = runSucceessful;
            FilterIndex = filterIndexSelected;
            ChoosenFileName = selectedFileName;
        }
        
        public bool RunSuccessful { get; }

        public int FilterIndex { get; }

        public string ChoosenFileName { get; }
    }
    
    internal class SaveFileDialogController : ISaveFileDialogCtrl
    {
        public SaveFileDialogResponse SaveFileDialog(SaveFileDialogRequest request)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = request.Filter,
                FilterIndex = request.FilterIndex,
                RestoreDirectory = request.RestoreDirectory,
                FileName = request.FileName,
                DefaultExt = request.DefaultExt
            };
            
            // ShowDialog returns a nullable bool, and null counts as not confirmed. FileName and
            // FilterIndex are read even after a cancel, so callers should check RunSuccessful
            // before using them.
            return new SaveFileDialogResponse(runSucceessful: saveFileDialog.ShowDialog() ?? false,
                selectedFileName: saveFileDialog.FileName,
                filterIndexSelected: saveFileDialog.FilterIndex);
        }
    }
}
