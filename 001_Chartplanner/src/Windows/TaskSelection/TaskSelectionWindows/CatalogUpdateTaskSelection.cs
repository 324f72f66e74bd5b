/*
 * Offers three ways to update the chart catalog: online, by an emailed request, or from a
 * .cpupdate file. Each handler hides this dialog before opening its follow-up dialog and closes it
 * once that dialog returns. Licence state steers the choices: an unlicensed user is sent to
 * provider selection on the online path and gets the email button disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.CatalogManager.Controller;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Utils.Communication;
using Chartplanner.Utils.IO;
using Chartplanner.Windows.TaskSelection;

namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    internal class CatalogUpdateTaskSelection : BaseTaskSelection
    {
        protected override string Title => "Update Chartplanner catalog";

        /// <summary>
        /// Shows the date of the last catalog update in year-month-day form, followed by the prompt
        /// on a new line.
        /// </summary>
        protected override string Text =>
            "Chartplanner is updated until " + ApplicationInformation.LastCatalogUpdate.ToString("yyyy-MM-dd") + Environment.NewLine +
            "Select update request option:";

        protected override string IconName => "DatabaseIcon";

        private bool IsUnlicenced => LicenseFactory.Manager.CurrentLicense == CpLicense.UnlicencedLicense;

        protected override ICollection<TaskButtonDataContext> GetButtons(Window window)
        {
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext("Online", "LanguageIcon", "Update online", () => UpdateOnline(window)),
                new TaskButtonDataContext("Email", "MessageIcon", "Send request by email", () => SendMailRequest(window), !IsUnlicenced),
                new TaskButtonDataContext("From file", "SaveIcon", "Load from file", () => LoadFromFile(window))
            };
        }

        private void UpdateOnline(Window window)
        {
            window.Hide();

            // Unlicensed users pick an AVCS or ENC provider instead of going through the WCF
            // request.
            if (IsUnlicenced)
            {
                new SelectProviderTaskSelection().ShowDialog();
            }
            else
            {
                ProcessDbUpdateManager manager = new ProcessDbUpdateManager();
                manager.UpdateViaWcfRequest(false);
            }

            window.Close();
        }

        private void SendMailRequest(Window window)
        {
            try
            {
                window.Hide();
                new RequestCatalogUpdateTaskSelection().ShowDialog();
            }
            catch (Exception ex)
            {
                // Failures while opening the request dialog are shown to the user, and this dialog
                // is still closed afterwards.
                new UserInteractionFactory().Error.Show(ex);
            }

            window.Close();
        }

        private void LoadFromFile(Window window)
        {
            window.Hide();

            if (new IoFactory().Controller.OpenFileDialogController.ShowDialog(
                new Helper.Utils.OpenFileDialogRequest
                {
                    Filter = "Update files (*.cpupdate)|*.cpupdate"
                }, out string fileName))
            {
                // Only a file the user actually chose is handed to the main window's import
                // manager; if that manager is null nothing is imported, but this dialog still
                // closes.
                var mainWindow = ((MainWindow)Application.Current?.MainWindow);
                mainWindow.ImportFileManager?.OpenFile(fileName);
            }

            window.Close();
        }
    }
}
