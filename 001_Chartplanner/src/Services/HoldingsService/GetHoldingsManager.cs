/*
 * Downloads the ship's permit holdings from the online holdings service and turns them into
 * permits on the main model, showing progress in a dialog throughout. Get checks connectivity and
 * fetches holdings through the factory's online client. It then runs ApplyHoldingsMethod on the
 * WPF dispatcher when one exists, so model changes happen on the UI thread, and finally switches
 * the main window to the charts tab. ApplyHoldingsMethod matches each holding to a publication by
 * its concatenated type and name. For an unmatched ENC holding it falls back to the ENC group
 * whose parts contain that cell. Failures close the dialog and are reported to the user, with
 * inactive-licence messages handled separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using PublicationType = Chartplanner.GetHoldingsServiceReference.PublicationType;

namespace Chartplanner.Services.HoldingsService
{
   public class GetHoldingsManager : IGetHoldingsManager
   {
      /// <summary>
      /// Progress runs 10 after the connectivity check, 66 after the download and 100 after the
      /// apply step. When showCompleteDialog is false, the dialog is closed at once instead of
      /// being left open with a completion message.
      /// </summary>
      public void Get(PublicationType publicationType, bool askToAddExpiredPermits = true, bool showCompleteDialog = true)
      {
         using (new UserInteractionFactory().WaitMouseCursor)
         {
            var progess = new UserInteractionFactory().ShowProgressIndicator.ShowDialog("Load Permits", "-", 0, 100, true, false);
            try
            {
               progess.SetMessage("Check internet status");
               new HoldingsFactory().PingOnlineHoldingService.EnsureIsOnline();

               progess.SetProgressed(10);
               progess.SetMessage("Obtain permits");

               var holdingsFromOnline = new HoldingsFactory().GetHoldingsOnline.Get(publicationType);

               progess.SetProgressed(66);
               progess.SetMessage("Process permits");


               var application = Application.Current;
               // With no application or dispatcher, the holdings are applied on the calling thread
               // instead.
               if (application?.Dispatcher != null)
               {
                  application.Dispatcher.Invoke(() =>
                  {
                     ApplyHoldingsMethod(holdingsFromOnline, askToAddExpiredPermits);
                  });
               }
               else
               {
                  ApplyHoldingsMethod(holdingsFromOnline, askToAddExpiredPermits);
               }

               progess.SetProgressed(100);
               if (showCompleteDialog)
               {
                  progess.SetMessage("Load permits completed");
                  progess.SetCanClose(true);
               }
               else
               {
                  progess.SetCanClose(true);
                  progess.Close();
               }

               // This step runs only when a dispatcher exists, and brings the charts tab forward
               // so the newly loaded permits are in view.
               if (Application.Current?.Dispatcher != null)
               {
                  Application.Current.Dispatcher.Invoke(() =>
                  {
                     var window = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                     window.TabControlMain.SelectedValue = window.ChartsTab;
                  });
               }
               
            }
            catch (Exception e) when (e.Message.ToLower().Contains("does not have an active"))
            {
               // Reached when the exception message contains "does not have an active" in any
               // casing. The dialog is closed first, and a licence notice is shown instead of the
               // generic error view.
               progess.SetCanClose(true);
               progess.Close();
               new UserInteractionFactory().InformUser.Inform(new InformUserRequest() { Title = "Inactive license", Message = e.Message });
            }
            catch (Exception ex)
            {
               // Any other failure lands here, including connectivity errors and unsuccessful
               // service results raised as exceptions. The error is shown before the dialog is
               // closed.
               new UserInteractionFactory().Error.Show(ex);
               progess.SetCanClose(true);
               progess.Close();
            }
         }
      }

      /// <summary>
      /// Builds the full permit list first and hands it to the model in a single AddPermits call.
      /// Expiry keeps only the date part of ExpireDate, and the third Permit argument is 0 here.
      /// </summary>
      static void ApplyHoldingsMethod(IEnumerable<HoldingResponse> holdings, bool askToAddExpiredPermits)
      {
         var model = new MainModelFactory().MainModel;

         // prepare new list of permits
         var permits = new List<Permit>();


         // Candidate groups for the fallback are publications whose type name is ENC in any casing
         // and that have parts. They are collected once, outside the loop.
         var publications = model.Publications.Where(p => p.Type.Name.ToUpper() == "ENC" && p.HasParts).ToList();

         foreach (var holding in holdings)
         {
            // The lookup key joins type and publication with no separator; for example, type "ENC"
            // and publication "X1" give "ENCX1".
            var publication = model.GetPublicationByTypeAndName(holding.PublicationType + holding.Publication);

            if (publication != null)
            {
               var permit = new Permit(publication, holding.ExpireDate.Date, 0);
               permits.Add(permit);
            }
            else
            {
               // if ENC, add the whole enc group if not already added

               if (holding.PublicationType.ToUpper() == "ENC")
               {
                  // match the whole enc group
                  var groupedPublication =
                     publications.Where(
                        s => s.Parts.Any(p => p.Id == holding.Publication))
                        .FirstOrDefault(s => permits.All(p => p.Publication.Name != s.Name));

                  // Null when no group contains the cell, or every group that does already has a
                  // permit by name; the holding is then dropped. For example, two cells of the
                  // same group add that group once, with the first cell's expiry date.
                  if (groupedPublication != null)
                  {
                     permits.Add(new Permit(groupedPublication, holding.ExpireDate.Date, 0));
                  }
               }
            }
         }

         model.AddPermits(permits, askToAddExpiredPermits);
      }
   }
}
