/*
 * Shows a save-file dialog built from a request and returns its response.
 */
namespace Chartplanner.Utils.IO
{
    public interface ISaveFileDialogCtrl
    {
        SaveFileDialogResponse SaveFileDialog(SaveFileDialogRequest request);
    }
}
