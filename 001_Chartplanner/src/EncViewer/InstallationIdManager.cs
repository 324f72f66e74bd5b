/*
 * Requests a Voyage Planning license from a remote service. A background task sends this
 * installation's ID together with ship credentials and system information, logs the result code
 * and shows the user a message chosen from that code. A single-task window stays open until the
 * task ends. Failures inside the task, including result codes that GetResponseMessage turns into
 * exceptions, are caught and shown through the error dialog.
 */
using System;
using System.Linq;
using Chartplanner.BackgroundTasks;
using Chartplanner.EncViewerService;
using Chartplanner.Manager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.EncViewer
{
    internal class InstallationIdManager
    {
        public void SendInstallationIdToDalmefen()
        {
            var taskInfo = new BackgroundTaskManagerFactory().BackgroundTaskManager.StartTask(
                "Requesting Voyage Planning license",
                false,
                (cancellationToken, pauseToken, progress) =>
                {
                    // Only the progress reporter is passed on; the request itself runs inside the
                    // background task.
                    SendRequest(progress);
                });

            new BackgroundTaskManagerFactory().GetSingleTaskWindow().ShowUntilTaskEnded(taskInfo, true);
        }

        private void SendRequest(IProgressReader progress)
        {
            string installationId = EncViewerLibrary.InstallationId;

            // The client is built from the named endpoint configuration
            // "EncViewerServiceHttpEndpoint".
            var client = new EncViewerServiceClient("EncViewerServiceHttpEndpoint");
            try
            {
                // Progress jumps to 25% before the call and to 100% after the response; no finer
                // progress is reported.
                progress.SetPercentageCompleted(25);

                // GetRequest runs inside the try, so failures while reading the license or system
                // information also end in the error dialog.
                SetInstallationIdResponse response = client.SetInstallationId(GetRequest(installationId));
                new LoggingFactory().Controller.CpLogger.Log($"Received response '{response.ResponseResult}' from {nameof(EncViewerServiceClient)}.{nameof(EncViewerServiceClient.SetInstallationId)}()");

                progress.SetPercentageCompleted(100);

                // GetResponseMessage may throw here, after progress has reached 100%. The catch
                // below then shows the error instead of the information message.
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest
                {
                    Title = "Voyage Planning license",
                    Message = GetResponseMessage(response)
                }, null);
            }
            catch (Exception exception)
            {
                new UserInteractionFactory().Error.Show("An error occurred while sending the request for a license to use the Voyage Planning.", exception);
            }
        }

        /// <summary>
        /// Builds the request from the current license. The ship ID doubles as the user code and
        /// the API key as the passcode, and installed applications are copied as display name and
        /// version pairs.
        /// </summary>
        private SetInstallationIdRequest GetRequest(string installationId)
        {
            var license = License.LicenseFactory.Manager.CurrentLicense;
            var systemInformation = SystemInformationFactory.Controllers.GetSystemInformation.Get();

            return new SetInstallationIdRequest
            {
                InstallationId = installationId,
                ShipId = license.ShipId,
                CredentialSet = new CredentialSet
                {
                    Usercode = license.ShipId.ToString(),
                    Passcode = license.ApiKey,
                    AuthenticationType = AuthenticationType.ChartplannerV2
                },
                SystemInformation = new EncViewerService.SystemInformation
                {
                    MacAddress = systemInformation.MacAddress,
                    ComputerName = systemInformation.ComputerName,
                    WindowsVersion = systemInformation.WindowsVersion,
                    Applications = systemInformation.Applications.Select(a => new EncViewerService.Application
                    {
                        DisplayName = a.DisplayName,
                        DisplayVersion = a.DisplayVersion
                    }).ToArray()
                }
            };
        }

        private static string GetResponseMessage(SetInstallationIdResponse response)
        {
            // Four result codes map to user messages. NoCPContract and any other code throw, and
            // SendRequest reports those as an error.
            if (response.ResponseResult == SetInstallationIdResponseResult.InstallationIdSetSuccessfully)
            {
                return "A request for a license to use the Voyage Planning has been send. " +
                    "The Digital team will process your request and inform you once this has been completed.";
            }

            if (response.ResponseResult == SetInstallationIdResponseResult.NoEncViewerModule)
            {
                return "The Voyage Planning module is not enabled for this license.";
            }

            if (response.ResponseResult == SetInstallationIdResponseResult.InstallationIdAlreadySet)
            {
                return "A request for a license to use the Voyage Planning has already been send. " +
                    "Please contact digital@vendor.example for more information.";
            }

            if (response.ResponseResult == SetInstallationIdResponseResult.DongleContentAlreadySet)
            {
                return "You already have a license to use the Voyage Planning.";
            }

            if (response.ResponseResult == SetInstallationIdResponseResult.NoCPContract)
            {
                throw new Exception("No valid Chartplanner license has been found.");
            }

            throw new Exception($"An unknown response result '{response.ResponseResult}' has been received.");
        }
    }
}
