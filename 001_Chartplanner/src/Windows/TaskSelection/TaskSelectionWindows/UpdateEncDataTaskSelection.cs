/*
 * Asks whether to download updated ENC data or import a dataset, passes either choice to the ENC
 * monitor given at construction and closes the dialog afterwards. It opens a dedicated window
 * owned by the main window, whose data context also carries the auto-update toggle.
 */
using System.Collections.Generic;
using System.Windows;
using Chartplanner.Manager;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    internal class UpdateEncDataTaskSelection : BaseTaskSelection
    {
        private readonly IEncMonitor _encMonitor;

        public UpdateEncDataTaskSelection(IEncMonitor encMonitor)
        {
            _encMonitor = encMonitor;
        }

        protected override string Title => "Dataset Manager";
        protected override string IconName => "FileDownloadIcon";
        protected override string Text => "Do you wish to update the data or import the dataset?";

        /// <summary>
        /// Unlike the base, this uses the dedicated window with the main window as owner and the
        /// data context subclass that exposes ShouldAutoUpdateData; the rest mirrors the base.
        /// </summary>
        public override void ShowDialog()
        {
            _taskSelectionWindow = new UpdateEncDataTaskSelectionWindow
            {
                Owner = Application.Current.MainWindow
            };
            _taskSelectionWindow.DataContext = new UpdateEncDataTaskSelectionDataContext(Title, Text, IconName, ErrorMessage, ShowError, GetButtons(_taskSelectionWindow));
            _taskSelectionWindow.ShowDialog();
        }


        protected override ICollection<TaskButtonDataContext> GetButtons(Window window)
        {
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext("Update", "LanguageIcon", "Update", () => Update(window)),
                new TaskButtonDataContext("Import", "FileDownloadIcon", "Import", () => Import(window))
            };
        }

        private void Update(Window window)
        {
            IAskUser askEmail = new UserInteractionFactory().AskUser;
            IInformUser informNoMail = new UserInteractionFactory().InformUser;

            // The monitor receives interfaces for asking and for informing the user while it
            // starts the download.
            _encMonitor.StartDownloadEnc(askEmail, informNoMail);
            window.Close();
        }

        private void Import(Window window)
        {
            _encMonitor.StartImportEnc();
            window.Close();
        }
    }
}
