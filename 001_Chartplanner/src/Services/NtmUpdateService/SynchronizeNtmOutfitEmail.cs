/*
 * Sends outfit synchronization data by email. A sync-type DOF file is written to a temp path and
 * attached as SynchronizeWeeklyNtm.dof to a message addressed to the online email address from the
 * global settings. The note tells the sender to leave the body empty and repeats that address,
 * because the mailbox is automated.
 */
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Storage;
using Chartplanner.Utils.Communication;

namespace Chartplanner.Services.NtmUpdateService
{
    public class SynchronizeNtmOutfitEmail : ISynchronizeNtmOutfit
    {
        public void Synchronize()
        {
            var filename = new TempPathFactory().TempPathController.GetTempFileName();
            var writeNtmDofFile = new NtmUpdateServiceFactory().WriteNtmDofFile;
            // Sync requests leave Week and Year at zero, which is harmless because the writer only
            // uses them for the update type.
            var request = new WriteNtmDofFileRequest { DofType = Manager.DofManager.DofType.NtmSync, FileName = filename };
            writeNtmDofFile.Write(request);

            var email = new EmailRequestSend();
            email.To.Add(GlobalSettingsManager.GetSetting<string>(s => s.EmailDalmefenOnline));
            email.Subject = "Synchronize Digital NtM Outfit";
            email.Note = "Please note that this message will be sent to an automated mailbox, do not put any text in here. Make sure this email is sent to " + GlobalSettingsManager.GetSetting<string>(s => s.EmailDalmefenOnline);
            email.Attachments.Add("SynchronizeWeeklyNtm.dof", filename);

            CommunicationFactory.GetEmailController.SendEmail(email);
        }
    }
}
