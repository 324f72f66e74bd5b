/*
 * File and folder picking. Each call returns a bool and hands the selection back through an out
 * parameter: one file, several files or a directory.
 */
namespace Chartplanner.Helper.Utils
{
    public interface IOpenFileDialogController
    {
        bool ShowDialog(OpenFileDialogRequest request, out string selectedFileName);

        bool ShowDialog(OpenFileDialogRequest request, out string[] selectedFileNames);

        bool ChooseExistingDirectory(out string directoryName);
    }
}
