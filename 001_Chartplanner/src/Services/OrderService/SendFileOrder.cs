/*
 * Writes an order or quote as a DOF file at a location the user picks in a save dialog. The
 * suggested file name is the order type with a .dof extension.
 */
using Chartplanner.Helper.Net;
using Chartplanner.Manager.DofManager;
using Chartplanner.Utils.IO;

namespace Chartplanner.Services.OrderService
{
   public class SendFileOrder : ISendOrder
   {
      public void Send(SendOrderRequest request)
      {
         Check.Argument.IsNotNull(request, nameof(request));

         var fileToSaveIn = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(new SaveFileDialogRequest
         {
            FileName = $"{request.OrderType}.dof",
            DefaultExt = ".dof",
            Filter = "Dof file (.dof)|*.dof",
            RestoreDirectory = true
         });

         // A cancelled dialog ends the method silently, without writing anything.
         if (!fileToSaveIn.RunSuccessful)
            return;

         // Any order type other than Order is written as a Quote.
         new WriteDofFileFactory().WriteDofFile.Write(
            fileToSaveIn.ChoosenFileName,
            request.OrderType == OrderType.Order ? DofType.Order : DofType.Quote,
            request.OrderReference,
            request.EncValidity,
            request.ArcsValidity,
            request.Publications,
            null, null,
            "000000",
            request.AdpValidity
            );
      }
   }
}
