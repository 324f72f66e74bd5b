/*
 * Factory for the permit services, each served through BaseFactory.ServeInstance. PermitService is
 * the WCF proxy built with the endpoint configuration name "PermitServiceHttpEndpoint". The
 * remaining members are the permit manager, client, ping, startup key and permits manager classes.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.PermitServiceReference;

// ReSharper disable InconsistentNaming

namespace Chartplanner.Services.PermitsService
{
	public class PermitFactory : BaseFactory
	{
		/// <summary>
		/// The endpoint name must match a client endpoint in the application configuration.
		/// </summary>
		public IPermitService PermitService => ServeInstance<IPermitService>(() => new PermitServiceClient("PermitServiceHttpEndpoint"));
		public IGetPermitManager GetPermitManager => ServeInstance<IGetPermitManager>(() => new GetPermitManager());
		public IGetPermitsClient GetPermitsClient => ServeInstance<IGetPermitsClient>(() => new GetPermitsClient());
		public IPingOnlinePermitService PingOnlinePermitService => ServeInstance<IPingOnlinePermitService>(() => new PingOnlinePermitService());
		public IGetAdpStartupKey GetAdpStartupKey => ServeInstance<IGetAdpStartupKey>(() => new GetAdpStartupKey());
		public IPermitsManager PermitsManager => ServeInstance<IPermitsManager>(() => new PermitsManager());
	}
}
