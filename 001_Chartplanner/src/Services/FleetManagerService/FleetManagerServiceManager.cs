using System;
using System.Collections.Generic;
using System.Linq;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;

// ReSharper disable InconsistentNaming

namespace Chartplanner.Services.FleetManagerService
{
	public class FleetManagerServiceManager : IFleetManagerServiceManager
	{
		private List<ShipInfo> _shipListCache;
		private readonly object _shipListCacheLock = new object();

		/// <summary>
		/// The cache is cleared when the own license changes, so the next GetShips call fetches
		/// again.
		/// </summary>
		public FleetManagerServiceManager()
		{
			// Invalidate cache (if it exits) of ship, because the user license can have changed (Impersonated ship/user license)
			LicenseFactory.Manager.OwnLicenseChanged += () => _shipListCache = null;
		}

		public ImpersonationDetails GetImpersonationDetails(int shipId)
		{
			// Impersonation requires the fleet manager module unless this installation is a
			// distributor; otherwise null is returned.
			if (!LicenseFactory.Manager.OwnLicense.FleetManagerModule.IsModuleEnabled)
			{
				bool isDistributor = GlobalSettingsManager.GetSetting(x => x.DistributorChartplanner);

				// Allow Impersonation if we are distributor
				if (isDistributor == false) { return null; }
			}

			return new FleetManagerServiceFactory().FleetManagerServicesClient.GetImpersionationDetails(shipId);
		}

		public List<ShipInfo> GetShips()
		{
			try
			{
				// The lock keeps concurrent callers from fetching the ship list twice; an offline
				// result is not cached, so the next call tries again.
				lock (_shipListCacheLock)
				{
					if (_shipListCache == null)
					{
						IFleetManagerServiceClient fleetManagerClient = new FleetManagerServiceFactory().FleetManagerServicesClient;

						if (fleetManagerClient.IsOnline() == false)
						{
							new LoggingFactory().Controller.CpLogger.Log("CP-853 FleetManager Service - Client unavailable");

							new UserInteractionFactory().InformUser.Inform(new InformUserRequest
							{
								Title = "Dalmefen fleet service not available",
								Message = "Cannot connect to the Dalmefen Fleetmanager service. Please try again later."
							});

							return new List<ShipInfo>();
						}
						else
						{
							new LoggingFactory().Controller.CpLogger.Log("CP-853 FleetManager Service - Client available");
						}

						// Create cache and invalide on reboot
						_shipListCache = fleetManagerClient.GetShips();
						new LoggingFactory().Controller.CpLogger.Log("CP-853 FleetManager Service - Ships cached");
					}
				}

				// This cache contains ALL ship from a fleet. So also devices that are not charplanner licensed.
				// The charplanner licensed ships are used for impersonation (view other ship) and update (start update for other ship)
				return new EncCatalogTypeFactory().EncCatalogType.IsAvcs
					? _shipListCache.Where(s => s.LicenseType != FleetManagerServiceReference.LicenseType.Enc).ToList()
					: _shipListCache.Where(s => s.LicenseType != FleetManagerServiceReference.LicenseType.Avcs).ToList();
			}
			catch (Exception exception)
			{
				new UserInteractionFactory().Error.Show(exception);
				return new List<ShipInfo>();
			}
		}
	}
}
