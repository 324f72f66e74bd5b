/*
 * Wraps the fleet manager WCF service. Each call takes the service proxy from the factory and
 * authenticates with the own license's ship id and API key and the machine's MAC address. Any
 * result other than Ok becomes an exception carrying the server's message. GetShips maps the fleet
 * into ShipInfo objects sorted by name. IsOnline turns every failure into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chartplanner.FleetManagerServiceReference;
using Chartplanner.License;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;

// ReSharper disable InconsistentNaming

namespace Chartplanner.Services.FleetManagerService
{
	public class FleetManagerServiceWcfClient : IFleetManagerServiceClient
	{
		public List<ShipInfo> GetShips()
		{
			GetShipResponseV2 response = new FleetManagerServiceFactory().FleetManagerService.GetShips(
				new GetShipsRequestV2
				{
					ShipId = LicenseFactory.Manager.OwnLicense.ShipId,
					ApiKey = LicenseFactory.Manager.OwnLicense.ApiKey,
					MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get()
				});

			if (response.Result != ReturnCode.Ok)
			{ throw new Exception(response.ResultMessage); }

			// ApiKey and CpLicense of ShipInfo are not filled here; they are left at their
			// defaults.
			return response.FleetShips
				.Select(p => new ShipInfo
				{
					ShipName = p.Name,
					ShipId = p.ShipId,
					Imo = p.IMO,
					HasCpLicense = p.HasChartplannerLicense,
					LicenseType = p.LicenseType
				})
				.OrderBy(p => p.ShipName)
				.ToList();
		}

		public bool IsOnline()
		{
			IFleetmanagerServiceV2 fleetManagerClient = new FleetManagerServiceFactory().FleetManagerService;
			// Any exception, such as an unreachable endpoint, counts as offline instead of being
			// thrown.
			try
			{
				// Ping on server side to check the licensing service
				return fleetManagerClient.Ping();
			}
			catch { return false; }
		}

		/// <summary>
		/// ShipId is the ship to impersonate, while FleetManagerShipId and the credentials belong
		/// to the own license.
		/// </summary>
		public ImpersonationDetails GetImpersionationDetails(int shipId)
		{
			GetImpersonationDetailsResponseV2 response = new FleetManagerServiceFactory().FleetManagerService
				.GetImpersonationDetails(new GetImpersonationDetailsRequestV2
				{
					ShipId = shipId,
					FleetManagerShipId = LicenseFactory.Manager.OwnLicense.ShipId,
					ApiKey = LicenseFactory.Manager.OwnLicense.ApiKey,
					MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get()
				});

			if (response.Result != ReturnCode.Ok)
			{ throw new Exception(response.ResultMessage); }

			return new ImpersonationDetails
			{
				ApiKey = response.ApiKey,
				CpLicense = response.CpLicense
			};
		}
	}
}
