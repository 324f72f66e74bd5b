/*
 * Sends an order to the online order service as DOF content and shows the service's reply to the
 * user. Every exception is caught and shown through the error view, including a null request, a
 * connectivity failure and an unsuccessful result, so callers never see a throw.
 */
using System;
using Chartplanner.Helper.Net;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.OrderServiceReference;

namespace Chartplanner.Services.OrderService
{
   public class SendOnlineOrder : ISendOrder
   {
      public void Send(SendOrderRequest request)
      {
         try
         {
            // The check sits inside the try, so a null request ends in the error dialog instead of
            // propagating to the caller.
            Check.Argument.IsNotNull(request, nameof(request));

            var dofContent = new WriteDofFileFactory().WriteDofFile.GetDofContent(request);

            // While impersonation is active, the order goes out under the user's own licence
            // rather than the impersonated current one.
            var currentLicense = LicenseFactory.Manager.IsImpersonationActive
               ? LicenseFactory.Manager.OwnLicense
               : LicenseFactory.Manager.CurrentLicense;

            var orderFromDofRequest = new ProcessOrderFromDofRequest
            {
               ShipId = currentLicense.ShipId,
               ApiKey = currentLicense.ApiKey,
               MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get(),
               DofContents = dofContent,
               FleetManagerEmail = request.FleetManagerEmail
            };

            new OrderFactory().PingOnlineOrderService.EnsureIsOnline();

            var orderFromDofResponse = new OrderFactory().GetOrderService.Order(orderFromDofRequest);
            if (orderFromDofResponse.Result != Result.Succeeded)
               throw new Exception(orderFromDofResponse.ResultMessage);

            // On success, the service's ResultMessage is also the text shown to the user.
            var resultRequest = new InformUserRequest
            {
               Title = "Online ordering",
               Message = orderFromDofResponse.ResultMessage,
               Details = "none"
            };

            new UserInteractionFactory().InformUser.Inform(resultRequest);
         }
         catch (Exception ex)
         {
            new UserInteractionFactory().Error.Show(ex);
         }
      }
   }
}
