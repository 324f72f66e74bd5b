/*
 * Fetches the current ship's permits from the permit service and writes the returned bytes to the
 * given file. The request identifies the ship by id, license API key and this machine's MAC
 * address.
 */
using System;
using System.IO;
using System.ServiceModel;

using Chartplanner.PermitServiceReference;
using Chartplanner.Helper.Net;

namespace Chartplanner.Services.PermitsService
{
    public class GetPermitsClient : IGetPermitsClient
    {
        public void DownloadPermits(string destinationFile, PermitType permitType)
        {
            Check.Argument.IsNotEmpty(destinationFile, "destinationFile");

            var service = new PermitFactory().PermitService;

            var request = new DownloadPermitsRequest
            {
                ShipId = License.LicenseFactory.Manager.CurrentLicense.ShipId,
                ApiKey = License.LicenseFactory.Manager.CurrentLicense.ApiKey,
                MacAddress = Manager.SystemInformationHelpers.SystemInformationFactory.Controllers.GetMacAddress.Get(),
                PermitType = permitType
            };

            var response = service.DownloadPermits(request);

            // Any result other than OK becomes an exception carrying the service's message, and no
            // file is written.
            if (response.Result != DownloadPermitResult.OK)
            {
                throw new Exception(response.ResultMessage);
            }

            // Existing content at the destination is replaced.
            File.WriteAllBytes(destinationFile, response.Content);
        }
    }
}
