/*
 * Requests the ship's holdings for one publication type from the holdings service and maps the
 * reply into HoldingResponse objects. The request carries the current licence's ship id and API
 * key plus the machine's MAC address. A result other than Succeeded becomes an exception carrying
 * the service message. For S63 requests, the raw reply is first checked against the local ENC
 * catalog type, and the user is warned on a mismatch. Every AVCS holding is then relabelled as
 * ENC, so downstream matching sees one type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Services.HoldingsService
{
   public class GetHoldingsOnline : IGetHoldingsOnline
   {
      public List<HoldingResponse> Get(GetHoldingsServiceReference.PublicationType publicationType)
      {
         var request = new GetHoldingsServiceReference.GetHoldingDataRequest
         {
            ShipId = LicenseFactory.Manager.CurrentLicense.ShipId,
            ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey,
            MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get(),
            PublicationType = publicationType
         };

         var response = new HoldingsFactory().GetHoldingsService.GetHoldings(request);
         if (response.Result != GetHoldingsServiceReference.Result.Succeeded)
            throw new Exception(response.ResultMessage);

         // The alert must run before the rename: after ChangeAvcsIntoEnc no AVCS entries remain,
         // so a mismatch against an ENC catalog could no longer be detected.
         if (publicationType == GetHoldingsServiceReference.PublicationType.S63)
         {
            AlertIfContainsIncompatibleHoldings(response);
            ChangeAvcsIntoEnc(response);
         }
         
         return response.Holdings.Select(p => new HoldingResponse
         {
            ExpireDate = p.E,
            Publication = p.P,
            PublicationType = p.T
         }).ToList();
      }

      private void AlertIfContainsIncompatibleHoldings(GetHoldingsServiceReference.GetHoldingDataResponse holdingsResponse)
      {
         IEncCatalogType catalogType = new EncCatalogTypeFactory().EncCatalogType;
         // Picks the type opposite to the local catalog: an AVCS catalog looks for ENC holdings,
         // and any other catalog looks for AVCS holdings. The comparison below ignores case,
         // because these names come from enum ToString.
         var theOtherType = catalogType.IsAvcs
            ? GetHoldingsServiceReference.PublicationType.Enc.ToString()
            : GetHoldingsServiceReference.PublicationType.Avcs.ToString();
         // A mismatch only informs the user; the holdings are still returned and processed.
         if (holdingsResponse.Holdings.Any(h => h.T.Equals(theOtherType, StringComparison.InvariantCultureIgnoreCase)))
         {
            string title = $"Not a matching catalog type!";
            string message = $"Chartplanner currently has the catalog for {catalogType.DisplayName.ToUpper()}, but holdings for another catalog ({theOtherType.ToUpper()}) were downloaded.{Environment.NewLine}This mismatch may lead to unexpected results.{Environment.NewLine}Please consider updating your Chartplanner catalog.";
            new UserInteractionFactory().InformUser.Inform(new InformUserRequest{Title =  title, Message = message});
         }
      }

      private void ChangeAvcsIntoEnc(GetHoldingsServiceReference.GetHoldingDataResponse holdingsResponse)
      {
         // Mutates the response's holding objects in place, so the mapping in Get sees the new
         // type. The new value is the Enc enum name in upper case.
         holdingsResponse.Holdings.Where(h => h.T.Equals(GetHoldingsServiceReference.PublicationType.Avcs.ToString(), StringComparison.InvariantCultureIgnoreCase)).ToList().ForEach(h => 
         { h.T = GetHoldingsServiceReference.PublicationType.Enc.ToString().ToUpper(); });
      }
    }
}
