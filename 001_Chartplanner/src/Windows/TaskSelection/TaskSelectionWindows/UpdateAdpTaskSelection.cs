/*
 * Task-selection dialog with two buttons that start the SDK helper's data-update or license wizard
 * and then close the dialog. ShowDialog creates the window, binds title, text, icon, error state
 * and buttons to it, and blocks until it closes. GetButtons receives that same window so each
 * button's action can close it.
 */
namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    using System.Collections.Generic;
    using System.Windows;
    using ExternalSoftware.AdpSdkManager;

    internal class UpdateAdpTaskSelection : BaseTaskSelection
    {
        private readonly IAdpSdkHelper _adpSdkHelper;

        public UpdateAdpTaskSelection(IAdpSdkHelper adpSdkHelper)
        {
            _adpSdkHelper = adpSdkHelper;
        }

        protected override string Title => "Update ADP";

        protected override string IconName => "FileDownloadIcon";

        protected override string Text => "Choose ";

        public override void ShowDialog()
        {
            _taskSelectionWindow = new TaskSelectionWindow
            {
                Owner = System.Windows.Application.Current.MainWindow,
            };

            // The buttons are built after the window exists, so their closures capture the window
            // they must close.
            _taskSelectionWindow.DataContext = new TaskSelectionDataContext(Title, Text, IconName,
                ErrorMessage, ShowError,
                GetButtons(_taskSelectionWindow));
            _taskSelectionWindow.ShowDialog();
        }

        protected override ICollection<TaskButtonDataContext> GetButtons(Window window)
        {
            // Both trailing flags are fixed at true here, whereas the USB selection derives them
            // from the license and from completed datasets.
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext("Content", "DatabaseIcon", "Update Content",
                    () =>
                    {
                        UpdateContent(window);
                    }, true, true),
                new TaskButtonDataContext("License", "InventoryIcon", "Update License",
                    () =>
                    {
                        UpdateLicense(window);
                    }, true, true)
            };
        }

        private void UpdateContent(Window window)
        {
            // The window closes only after the wizard call returns; if that call throws, Close is
            // not reached.
            _adpSdkHelper.StartDataUpdateWizard();
            window.Close();
        }

        private void UpdateLicense(Window window)
        {
            _adpSdkHelper.StartLicenseWizard();
            window.Close();
        }
    }
}
