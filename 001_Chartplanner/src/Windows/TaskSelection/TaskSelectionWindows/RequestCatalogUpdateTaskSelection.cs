/*
 * Writes a catalog update request file for the current licence's ship id and either saves it where
 * the user chooses or emails it as an attachment. Both paths close the dialog when done.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Chartplanner.License;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Utils.Communication;
using Chartplanner.Utils.IO;

namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    internal class RequestCatalogUpdateTaskSelection : BaseTaskSelection
    {
        protected override string Title => "Request catalog update";
        protected override string Text => "Please select an update method:";
        protected override string IconName => "FileDownloadIcon";

        protected override ICollection<TaskButtonDataContext> GetButtons(Window window)
        {
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext("Save request to file", "SaveIcon", "Save request to file", () => OpenFileDialog(window)),
                new TaskButtonDataContext("Send request via email", "MessageIcon", "Send request via email", () => OpenMailDialog(window))
            };
        }

        private void OpenFileDialog(Window window)
        {
            var saveFileDialog = new SaveFileDialogRequest
            {
                Filter = "Order files (*.cp3ord)|*.cp3ord|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = "CatalogUpdate.cp3ord"
            };

            var result = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(saveFileDialog);

            // The request is written only if the save dialog succeeded; the window closes either
            // way.
            if (result.RunSuccessful)
            {
                DofFileWriter.WriteUpdateCatalogDof(result.ChoosenFileName, LicenseFactory.Manager.CurrentLicense.ShipId.ToString());
            }
            window.Close();
        }

        private void OpenMailDialog(Window window)
        {
            // A fixed file name in the temp folder is reused, so any earlier file there is deleted
            // before the new request is written.
            var tempPath = Path.Combine(Path.GetTempPath(), "CatalogUpdate.cp3ord");
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }

            DofFileWriter.WriteUpdateCatalogDof(tempPath, LicenseFactory.Manager.CurrentLicense.ShipId.ToString());
            var emailRequestSend = new EmailRequestSend();
            // The recipient comes from settings, and the attachment keeps the same file name as
            // the request written above.
            emailRequestSend.To.Add(GlobalSettingsManager.GetSetting(s => s.EmailDalmefenOnline));
            emailRequestSend.Subject = "Chartplanner Update request";
            emailRequestSend.Note = "This is an automated message";
            emailRequestSend.Attachments.Add("CatalogUpdate.cp3ord", tempPath);
            CommunicationFactory.GetEmailController.SendEmail(emailRequestSend);
            // The window closes only after the send call has returned.
            window.Close();
        }
    }
}
