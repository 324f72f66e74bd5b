/*
 * Handles the online route for an update request. It asks where to save the zip and returns if the
 * dialog is cancelled. A background task then pings the update service and requests a package from
 * the given week with the current license's credentials. It downloads the package, reports that
 * nothing is new, or turns the server message into an error shown to the user. A single progress
 * indicator is shared by all these steps, and the finally block always leaves it closable.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using Chartplanner.Helper.Net;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.NauticalDataService;
using Chartplanner.Utils.IO;

namespace Chartplanner.Services.EncUpdateService
{
	public class GetOnlineUpdate : IGetUpdate
	{
		public void Get(GetUpdateRequest request)
		{
			Check.Argument.IsNotNull(request, nameof(request));

			SaveFileDialogResponse dialogResponse = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(
				new SaveFileDialogRequest
				{
					FileName = "EncUpdate",
					DefaultExt = ".zip",
					Filter = "Zip archive (.zip)|*.zip"
				});

			// A cancelled save dialog ends the request before any network work starts.
			if (!dialogResponse.RunSuccessful)
			{
				return;
			}

			// We don't wait for the result of the thread, because we start the download here. 
			// And because we use the internet we don't want to wait for the resuest to finish, because that can take a while.
			Task.Run(() => InternalGetUpdate(request, dialogResponse));
		}

		/// <summary>
		/// Runs on a task that nobody awaits, so every failure is caught here and shown to the user
		/// instead of being lost.
		/// </summary>
		private static void InternalGetUpdate(GetUpdateRequest request, SaveFileDialogResponse dialogResponse)
		{
			// The wait cursor stays for the whole run and is disposed on every exit, including the
			// early returns.
			using (new UserInteractionFactory().WaitMouseCursor)
			{
				IProgressIndicator progressIndicator = new UserInteractionFactory().ShowProgressIndicator.ShowDialog("ENC update",
					"Checking internet status", 0, 100, true, false);
				try
				{
					bool online = new EncUpdateFactory().Functions.PingOnlineEncUpdateService.IsOnline();
					// Offline ends the run with a message; the dialog is left open so the user can
					// read it and close it.
					if (!online)
					{
						progressIndicator.SetMessage("Cannot connect to the internet. Please check your connection.");
						progressIndicator.SetCanClose(true);

						return;
					}

					progressIndicator.SetMessage("Waiting for server to create the update file");
					// The application's name and version are sent along with the request.
					AssemblyName assemblyName = ApplicationInformation.AssemblyName;

					NauticalDataResponse response =
						new EncUpdateFactory().Functions.NauticalDataService.GetNauticalUpdateDataV2(
							new NauticalDataRequestV2
							{
								ShipId = LicenseFactory.Manager.CurrentLicense.ShipId,
								ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey,
								MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get(),
								FromWeek = request.FromWeek,
								FromYear = request.FromYear,
								MaximumPackageSize = 1,
								Publications = request.Publications.Select(p => p.Name).ToArray(),
								Application = new ApplicationInfo
								{Version = assemblyName.Version, Name = assemblyName.Name},
							});

					// Compared with response.Length/1024 using integer division: 2,072,576 bytes
					// gives 2024 KB, which is not below the limit, so the user is asked; anything
					// smaller downloads without a question.
					const int largeUpdateFileSizeKb = 2024;

					switch (response.ResponseResult)
					{
						// UpdateTooLarge is the only result that leads to a download; the package
						// is fetched from DownloadUrl.
						case ResponseResult.UpdateTooLarge:
							progressIndicator.SetMessage("The update file is ready to be downloaded");

							// Because of ||, the question is only asked when the size reaches the
							// limit.
							if (response.Length/1024 < largeUpdateFileSizeKb
							    || new UserInteractionFactory().AskUser.Question("Confirm download size",
								    $"The ENC update is {response.Length/1024} KB. Do you want to continue download the update?"
								) == DialogResultEnum.Yes)
							{
								progressIndicator.SetMessage("Downloading the update file");
								// The download handler takes over the same progress indicator and
								// is told not to close it when finished.
								new DownloadHandlerFactory().DownloadHandler.StartDownload(new DownloadHandlerRequest
								{
									url = response.DownloadUrl,
									length = response.Length,
									fileDestination = dialogResponse.ChoosenFileName,
									closeWindowOnFinish = false,
								}, progressIndicator);
							}
							else
							{
								// The user declined the large download, so the dialog is closed.
								progressIndicator?.Close();
							}

							break;

						case ResponseResult.UpToDate:
							progressIndicator?.SetMessage("There are no updates available for the selected charts");

							// The user can no longer cancel but can close the window.
							progressIndicator?.SetCanCancel(false);
							progressIndicator?.SetCanClose(true);
							break;

						// Both Success and Failure throw, so their server message reaches the user
						// through the catch below.
						case ResponseResult.Success:
						case ResponseResult.Failure:

							// The marker line shows the message holds the mail header and footer,
							// which are stripped before display.
							if (response.ResultMessage.Contains("============="))
							{
								response.ResultMessage = RemoveRedundatFromMail(response.ResultMessage);
							}

							throw new Exception("Download failed with the following message: " + Environment.NewLine + " " + Environment.NewLine + " " +
							                    response.ResultMessage);

						default:
							// A result value not listed above ends up in the same error display.
							throw new ArgumentOutOfRangeException();
					}
				}
				catch (Exception exception)
				{
					// The error is shown first, then the progress dialog is made closable and
					// closed.
					new UserInteractionFactory().Error.Show(exception);

					progressIndicator?.SetCanClose(true);
					progressIndicator?.Close();
				}
				finally
				{
					// Also runs after the offline return and after a download starts, so the
					// dialog can always be closed.
					progressIndicator?.SetCanClose(true);
				}
			}
		}

		/// <summary>
		/// Removes the exact header and footer blocks with their \r\n line breaks; if the text
		/// differs even slightly, it is returned unchanged.
		/// </summary>
		private static string RemoveRedundatFromMail(string mailException)
		{
			return mailException
				.Replace("==============================================\r\n" +
				         "    Dalmefen Chart Handling and Order Service            \r\n" +
				         "==============================================\r\n\r\n" +
				         "Update -- Update -- Update\r\n", "")
				.Replace("\r\n\r\nFor further information or questions regarding this email, please contact Dalmefen digital " +
				         "team at digital@marine-service.example.\r\nPlease do not respond directly to this email. \r\n\r\n\r\nWith kind " +
				         "regards,\r\n\r\nExample Marine B.V.\r\n\r\n\r\nTel. +00 (0)000 00 00 00\r\nEmail digital@marine-service.example\r\n" +
				         "\r\nExample Marine B.V.\r\nHarbour Street 1\r\n0000 AA Harbourtown\r\nThe Netherlands\r\n\r\n", "");
		}
	}
}
