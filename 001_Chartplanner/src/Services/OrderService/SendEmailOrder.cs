/*
 * Sends an order or quote by email: it writes the publications and validity codes into a DOF file
 * at a temporary path, then mails that file to the address from global settings. The subject is
 * built from chart type, order type, ship name and reference.
 */
using System.Linq;

using Chartplanner.Helper.Net;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Storage;
using Chartplanner.Utils.Communication;

namespace Chartplanner.Services.OrderService
{
    public class SendEmailOrder : ISendOrder
    {
        public void Send(SendOrderRequest request)
        {
            Check.Argument.IsNotNull(request, "request", "");

            var tempFile = new TempPathFactory().TempPathController.GetTempFileName();
            // Any order type other than Order is written as a quote DOF.
            new WriteDofFileFactory().WriteDofFile.Write(tempFile, request.OrderType == OrderType.Order ? DofType.Order : DofType.Quote, request.OrderReference, request.EncValidity, request.ArcsValidity, request.Publications, adpValidity: request.AdpValidity,  sendDirectlyToShip: request.SendDirectlyToShip);

            var chartType = GetChartType(request);

            var email = new EmailRequestSend();

            email.To.Add(GlobalSettingsManager.GetSetting(s => s.EmailDalmefenOnline));
            email.Subject = $"{chartType} {request.OrderType} for {License.LicenseFactory.Manager.CurrentLicense.ShipName} {request.OrderReference}";
            email.Note =
                $"Please note that this message will be sent to an automated mailbox, do not put any text in here. Make sure this email is sent to {GlobalSettingsManager.GetSetting(s => s.EmailDalmefenOnline)}";
            // The attachment is named after the order type, such as Order.dof or Quotation.dof.
            email.Attachments.Add($"{request.OrderType}.dof", tempFile);

            CommunicationFactory.GetEmailController.SendEmail(email);
        }

        private static string GetChartType(SendOrderRequest request)
        {
            // Two ENC publications give "ENC", ENC plus ARCS gives "Misc", and an empty list falls
            // through to an empty string.
            var distinctTypeCount = request.Publications.Select(s => s.TypeName).Distinct().Count();
            switch (distinctTypeCount)
            {
                case 1:
                    return request.Publications.Select(s => s.TypeName).First();
                case int i when (i > 1):
                    return "Misc";
            }

            return "";
        }
    }
}
