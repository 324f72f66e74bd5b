/*
 * Downloads the subscribed services overview, saves it as a ship-prefixed PDF, and resolves where
 * that file lives for the current ship. Get follows the same steps as the medic document download:
 * progress dialog, connectivity check, download, write, then true. On any exception it shows the
 * error, closes the dialog and returns false.
 */
using System;
using System.IO;
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Storage;

namespace Chartplanner.Services.HoldingsService
{
   public class GetSubscribedServicesOverviewManager : IGetSubscribedServicesOverviewManager
   {
      public bool Get(string dirToSaveTheFileIn)
      {
         using (new UserInteractionFactory().WaitMouseCursor)
         {
            var progess = new UserInteractionFactory().ShowProgressIndicator.ShowDialog("Subscribed services", "Check internet status", 0, 100, true, false);
            try
            {
               new HoldingsFactory().PingOnlineHoldingService.EnsureIsOnline();

               progess.SetProgressed(10);
               progess.SetMessage("Obtain subscribed services document");

               var doc = new HoldingsFactory().GetSubscribedServicesOverviewClient.Get();
               SaveSubscribedServicesDocument(dirToSaveTheFileIn, doc);

               progess.SetProgressed(100);
               progess.SetMessage("Subscribed services download complete");
               progess.Close();

               return true;
            }
            catch (Exception ex)
            {
               new UserInteractionFactory().Error.Show(ex);
               progess.SetCanClose(true);
               progess.Close();
               return false;
            }
         }
      }

      string SaveSubscribedServicesDocument(string path, byte[] document)
      {
         // For example, ship 42 gives "42-Subscribed Services.pdf"; an existing file of that name
         // is overwritten.
         var fullPath = Path.Combine(path, $"{LicenseFactory.Manager.CurrentLicense.ShipId}-Subscribed Services.pdf");

         File.WriteAllBytes(fullPath, document);

         return fullPath;
      }

      public string GetSubscribedServicesFolder
      {
         get
         {
            // Creates root/Documents/<ship id>/Compliance on each read if it is missing.
            var path = Path.Combine(IO.StorageRootPath, "Documents", LicenseFactory.Manager.CurrentLicense.ShipId.ToString(), "Compliance");
            Directory.CreateDirectory(path);
            return path;
         }
      }

      /// <summary>
      /// Uses the same name as the save step, so a file saved into the folder above is found here.
      /// Whether the file exists is not checked.
      /// </summary>
      public string GetSubscribedServicesFullFileNameOfCurrentShip()
      {
         return
            Path.Combine(GetSubscribedServicesFolder, $"{LicenseFactory.Manager.CurrentLicense.ShipId}-Subscribed Services.pdf");
      }
   }
}
