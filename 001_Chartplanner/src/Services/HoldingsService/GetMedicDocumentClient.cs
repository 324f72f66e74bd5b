/*
 * Fetches a medic document of the requested type as raw bytes from the holdings service. It
 * identifies itself with the current licence's ship id and API key and the machine's MAC address.
 * Any result other than Succeeded becomes an exception holding the service's message, so content
 * is returned only on success.
 */
using System;
using Chartplanner.License;
using Chartplanner.Manager.SystemInformationHelpers;

namespace Chartplanner.Services.HoldingsService
{
   public class GetMedicDocumentClient : IGetMedicDocumentClient
   {
      public byte[] Get(GetHoldingsServiceReference.MedicDocumentType documentType)
      {
         var request = new GetHoldingsServiceReference.GetMedicDocumentRequest
         {
            ShipId = LicenseFactory.Manager.CurrentLicense.ShipId,
            ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey,
            MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get(),
            DocumentType = documentType
         };

         var response = new HoldingsFactory().GetHoldingsService.GetMedicDocumentV2(request);
         if (response.Result == GetHoldingsServiceReference.Result.Succeeded) return response.Content;

         throw new Exception(response.ResultMessage);
      }
   }
}
