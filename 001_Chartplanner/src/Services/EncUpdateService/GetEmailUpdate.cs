/*
 * Handles the email route for an update request. It writes an update DOF file for the requested
 * publications into a new temp file and mails it as update.dof to the address in global settings.
 * The subject combines the catalog type's display name with the ship name from the current
 * license.
 */
using Chartplanner.Helper.Net;
using Chartplanner.License;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using Chartplanner.Storage;
using Chartplanner.Utils.Communication;

namespace Chartplanner.Services.EncUpdateService
{
	public class GetEmailUpdate : IGetUpdate
	{
		public void Get(GetUpdateRequest request)
		{
			Check.Argument.IsNotNull(request, nameof(request));

			// Get an empty temp file
			string tempPathFileName = new TempPathFactory().TempPathController.GetTempFileName();

			// Create a dof file 
			IWriteDofFile writeDofFile = new WriteDofFileFactory().WriteDofFile;
			string dofTitle = $"Update request wk{request.FromWeek}/{request.FromYear}";
			// The CD catalogue value is the year followed by the week padded to two digits, e.g.
			// week 7 becomes 07 after the year digits.
			string cdCat = $"{request.FromYear}{request.FromWeek.ToString().PadLeft(2, '0')}";
			writeDofFile.Write(tempPathFileName, DofType.Update, dofTitle, "0", "0", request.Publications, null, null,
				cdCat, "0", false);

			// Send file in email
			EmailRequestSend emailRequest = new EmailRequestSend();
			// The same setting is read again for the note, so the recipient and the address in the
			// note match.
			emailRequest.To.Add(
				GlobalSettingsManager.GetSetting<string>(x => x.EmailDalmefenOnline));
			emailRequest.Subject = new EncCatalogTypeFactory().EncCatalogType.DisplayName + " Update for " +
			                       LicenseFactory.Manager.CurrentLicense.ShipName;
			emailRequest.Note = "Please note that this message will be sent to an automated mailbox, do not put any " +
			                    "text in here. Make sure this email is sent to " +
			                    GlobalSettingsManager.GetSetting<string>(x => x.EmailDalmefenOnline);
			// The attachment is always named update.dof, whatever the temp file is called.
			emailRequest.Attachments.Add("update.dof", tempPathFileName);
			CommunicationFactory.GetEmailController.SendEmail(emailRequest);
		}
	}
}
