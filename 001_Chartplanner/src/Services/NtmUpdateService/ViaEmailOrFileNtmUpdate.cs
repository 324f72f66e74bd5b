/*
 * Requests an NtM update without a live connection. The user picks a week, a year and a channel,
 * and an update-type DOF file carrying that week is either saved where the user chooses or emailed
 * as ntmupdate.dof. No background task is started, so Get returns null in every case, including
 * cancel. A channel other than File or Email does nothing.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.NtmUpdateService;
using Chartplanner.Storage;
using Chartplanner.Utils.Communication;
using Chartplanner.Utils.IO;
using Dalmefen.Shared.Net;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Services.NtmUpdateService
{
    public class ViaEmailOrFileNtmUpdate : IGetNtmUpdate
    {
        public ITaskInfo Get()
        {
            AskForNtmWeekNumberResponse ntmRequest;
            var askForWeekNumber = new NtmUpdateServiceFactory().AskForWeekNumber;

            var success = askForWeekNumber.TryAsk(out ntmRequest);
            if (!success)
            {
                return null;
            }

            if (ntmRequest.CommunicationOption == CommunicationOption.File)
            {
                ViaFile(ntmRequest);
            }
            else if (ntmRequest.CommunicationOption == CommunicationOption.Email)
            {
                ViaEmail(ntmRequest);
            }

            return null;            
        }

        /// <summary>
        /// Writes the request to a temp file and mails it to the online address from the settings.
        /// The subject shows year/week in the same order as the DOF subject, for example year Y and
        /// week 5 give Y/5.
        /// </summary>
        private void ViaEmail(AskForNtmWeekNumberResponse ntmRequest)
        {
            var filename = new TempPathFactory().TempPathController.GetTempFileName();
            var writeNtmDofFile = new NtmUpdateServiceFactory().WriteNtmDofFile;
            var request = new WriteNtmDofFileRequest
            {
                DofType = DofType.NtmUpdate,
                FileName = filename,
                Week = ntmRequest.WeekNumber,
                Year = ntmRequest.YearNumber
            };
            writeNtmDofFile.Write(request);

            var email = new EmailRequestSend();
            email.To.Add(GlobalSettingsManager.GetSetting<string>(s => s.EmailDalmefenOnline));
            email.Subject = string.Format("Request Digital Notice to Mariners, update week {0}/{1}", ntmRequest.YearNumber, ntmRequest.WeekNumber);
            email.Note = "Please note that this message will be sent to an automated mailbox, do not put any text in here. Make sure this email is sent to " + GlobalSettingsManager.GetSetting<string>(s => s.EmailDalmefenOnline);
            email.Attachments.Add("ntmupdate.dof", filename);

            
            CommunicationFactory.GetEmailController.SendEmail(email);
        }

        /// <summary>
        /// Uses the same request as ViaEmail, but the file path comes from a save dialog. A
        /// cancelled dialog returns before anything is written.
        /// </summary>
        private void ViaFile(AskForNtmWeekNumberResponse ntmRequest)
        {
            var saveRequest = new SaveFileDialogRequest { FileName = "ntmupdate.dof", DefaultExt = ".dof", Filter = "Dof file (.dof)|*.dof", RestoreDirectory = true };
            var saveResponse = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(saveRequest);
            if (!saveResponse.RunSuccessful)
            {
                return;
            }

            var writeNtmDofFile = new NtmUpdateServiceFactory().WriteNtmDofFile;
            var writeRequest = new WriteNtmDofFileRequest { DofType = DofType.NtmUpdate, FileName = saveResponse.ChoosenFileName, Week = ntmRequest.WeekNumber, Year = ntmRequest.YearNumber};
            writeNtmDofFile.Write(writeRequest);
        }
    }
}
