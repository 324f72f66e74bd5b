/*
 * Shows Windows Forms file and folder pickers from the WPF application and returns the chosen path
 * through out parameters, with a bool for success. GetIWin32Window lets a WinForms dialog be owned
 * by the WPF main window. The folder picker uses it, and the file pickers are shown without an
 * owner.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;

namespace Chartplanner.Helper.Utils
{
    public class OpenFileDialogRequest
    {
        public string Filter { get; set; }
    }

    public static class MyWpfExtensions
    {
        //  To show a Windows Forms dialog modal to a WPF window, something that implements
        //  IWin32Window must be passed explicitly as the owner to ShowDialog.

        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Visual visual)
        {
            // Works only when the visual is shown in an HWND-based window, because only then does
            // its presentation source carry a window handle.
            var source = PresentationSource.FromVisual(visual) as System.Windows.Interop.HwndSource;
            System.Windows.Forms.IWin32Window win = new OldWindow(source.Handle);
            return win;
        }

        // Wraps the handle of a WPF window as a Win32 IWin32Window object
        private class OldWindow : System.Windows.Forms.IWin32Window
        {
            private readonly System.IntPtr _handle;
            public OldWindow(System.IntPtr handle)
            {
                _handle = handle;
            }

            #region IWin32Window Members

            System.IntPtr System.Windows.Forms.IWin32Window.Handle
            {
                get { return _handle; }
            }

            #endregion
        }
    }

    public class OpenFileDialogController : IOpenFileDialogController
    {
        public bool ChooseExistingDirectory(out string directoryName)
        {
            directoryName = string.Empty;
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = false;

                // True only when the user confirmed, the path is not blank and the folder exists
                // on disk; otherwise directoryName stays empty.
                var result = dialog.ShowDialog(System.Windows.Application.Current.MainWindow.GetIWin32Window()) == DialogResult.OK &&
                             !string.IsNullOrWhiteSpace(dialog.SelectedPath) &&
                             System.IO.Directory.Exists(dialog.SelectedPath);

                if (result)
                {
                    directoryName = dialog.SelectedPath;
                }

                return result;
            }
        }

        public bool ShowDialog(OpenFileDialogRequest request, out string selectedFileName)
        {
            selectedFileName = null;
            // FilterIndex is 1-based, so the first filter in request.Filter is preselected.
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            var dialog = new OpenFileDialog
                         {
                             Filter = request.Filter,
                             FilterIndex = 1,
                             RestoreDirectory = true
                         };

            var result = dialog.ShowDialog() == DialogResult.OK &&
                         System.IO.File.Exists(dialog.FileName);

            if (result)
            {
                selectedFileName = dialog.FileName;
            }

            return result;
        }

        public bool ShowDialog(OpenFileDialogRequest request, out string[] selectedFileNames)
        {
            // Callers get an empty array, not null, when nothing is chosen.
            selectedFileNames = new string[]{};
            var dialog = new OpenFileDialog
                         {
                             Multiselect = true,
                             Filter = request.Filter,
                             FilterIndex = 1,
                             RestoreDirectory = true
                         };

            // FileName is the first selected file, so only that one is checked for existence
            // before all of FileNames is returned.
            var result = dialog.ShowDialog() == DialogResult.OK &&
                         System.IO.File.Exists(dialog.FileName);
            if (result)
            {
                selectedFileNames = dialog.FileNames;
            }

            return result;
        }
    }
}
