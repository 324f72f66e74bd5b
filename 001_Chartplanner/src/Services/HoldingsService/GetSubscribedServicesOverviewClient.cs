/*
 * Fetches the subscribed services overview document as raw bytes from the holdings service,
 * identified by the current licence's ship id and API key and the machine's MAC address. A result
 * other than Succeeded throws an exception carrying the service's message instead of returning
 * content.
 */
using System;
using Chartplanner.License;
using Chartplanner.Manager.SystemInformationHelpers;

namespace Chartplanner.Services.HoldingsService
{
   public class GetSubscribedServicesOverviewClient : IGetSubscribedServicesOverviewClient
   {
      public byte[] Get()
      {
         var request = new GetHoldingsServiceReference.GetSubscribedServicesRequest
         {
            ShipId = LicenseFactory.Manager.CurrentLicense.ShipId,
            ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey,
            MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get()
         };

         var response = new HoldingsFactory().GetHoldingsService.GetSubscribedServices(request);
         if (response.Result == GetHoldingsServiceReference.Result.Succeeded) return response.Content;

         throw new Exception(response.ResultMessage);
      }
   }
}
