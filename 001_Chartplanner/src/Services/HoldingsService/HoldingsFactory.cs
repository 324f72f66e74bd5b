/*
 * Holds three things: the plain holding record passed from the online client to the permit logic,
 * the factory from which the holdings, medic and subscribed-services code obtains its
 * collaborators, and the connectivity check. Each factory property asks the inherited
 * ServeInstance for an instance of an interface, passing a lambda that creates the default
 * implementation.
 */
using System;
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.Helper.Utils;

namespace Chartplanner.Services.HoldingsService
{
   /// <summary>
   /// PublicationType followed by Publication forms the lookup key used when turning holdings into
   /// permits.
   /// </summary>
   public class HoldingResponse
   {
      public DateTime ExpireDate { get; set; }
      public string Publication { get; set; }
      public string PublicationType { get; set; }
   }

   public class HoldingsFactory : BaseFactory
   {
      public IGetHoldingsManager GetHoldingsManager => ServeInstance<IGetHoldingsManager>(() => new GetHoldingsManager());
      public IGetHoldingsService GetHoldingsService => ServeInstance<IGetHoldingsService>(() => new GetHoldingsServiceClient("HoldingsServiceHttpEndpoint"));
      public IGetHoldingsOnline GetHoldingsOnline => ServeInstance<IGetHoldingsOnline>(() => new GetHoldingsOnline());

      public IGetSubscribedServicesOverviewClient GetSubscribedServicesOverviewClient => ServeInstance<IGetSubscribedServicesOverviewClient>(() => new GetSubscribedServicesOverviewClient());
      public IGetSubscribedServicesOverviewManager GetSubscribedServicesOverviewManager => ServeInstance<IGetSubscribedServicesOverviewManager>(() => new GetSubscribedServicesOverviewManager());

      public IGetMedicDocumentClient GetMedicDocumentClient => ServeInstance<IGetMedicDocumentClient>(() => new GetMedicDocumentClient());
      public IGetMedicDocumentManager GetMedicDocumentManager => ServeInstance<IGetMedicDocumentManager>(() => new GetMedicDocumentManager());

      public IPingOnlineHoldingService PingOnlineHoldingService => ServeInstance<IPingOnlineHoldingService>(() => new PingOnlineHoldingService());
   }

   public class PingOnlineHoldingService : IPingOnlineHoldingService
   {
      /// <summary>
      /// Pings the holdings service and wraps any failure in an exception with a user-facing
      /// connection message. The original exception is kept as the inner exception.
      /// </summary>
      public void EnsureIsOnline()
      {
         try
         {
            new HoldingsFactory().GetHoldingsService.Ping();
         }
         catch (Exception ex)
         {
            throw new Exception("Cannot connect to the internet. Please check your connection", ex);
         }
      }
   }
}
