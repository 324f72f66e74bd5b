/*
 * Asks the permit service for an ADP startup key using the current license's ship id, API key and
 * MAC address. It returns the key for any result except Failure, and for Failure it throws with
 * the server's message.
 */
using System;
using Chartplanner.License;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Services.PermitsService
{
	public class GetAdpStartupKey : IGetAdpStartupKey
	{
		public string Get()
		{
			ADPStartupKeyRequest request = new ADPStartupKeyRequest
			{
				ShipId = LicenseFactory.Manager.CurrentLicense.ShipId,
				ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey,
				MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get()
			};

			AdpStartUpKeyResponse response = new PermitFactory().PermitService.GetAdpStartupKey(request);

			// Only Failure counts as an error; every other result returns StartupKey as is, even
			// if it is null.
			if (response.ResponseResult != ResponseResult.Failure)
			{ return response.StartupKey; }

			throw new Exception(response.ResultMessage);
		}
	}
}
