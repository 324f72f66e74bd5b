/*
 * Factory for fleet manager service objects, all served through BaseFactory.ServeInstance. The WCF
 * proxy is built with the endpoint configuration name "FleetManagerServiceHttpEndpoint", and the
 * wrapper client is built on top of it.
 */
using Chartplanner.FleetManagerServiceReference;
using Chartplanner.Helper.Utils;

namespace Chartplanner.Services.FleetManagerService
{
    public class FleetManagerServiceFactory : BaseFactory
    {
        public IFleetmanagerServiceV2 FleetManagerService => ServeInstance<IFleetmanagerServiceV2>(() => new FleetmanagerServiceV2Client("FleetManagerServiceHttpEndpoint"));
        public IFleetManagerServiceClient FleetManagerServicesClient => ServeInstance<IFleetManagerServiceClient>(() => new FleetManagerServiceWcfClient());
        /// <summary>
        /// A static field is evaluated once when the type initializes, while the two properties
        /// call ServeInstance on each access.
        /// </summary>
        public static IFleetManagerServiceManager FleetManagerServiceManager = ServeInstance<IFleetManagerServiceManager>(() => new FleetManagerServiceManager());
    }
}
