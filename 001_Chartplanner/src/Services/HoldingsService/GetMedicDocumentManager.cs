/*
 * Downloads a medic document, stores it on disk under a ship-prefixed file name, and resolves
 * where such documents live for the current ship. Get shows a progress dialog, checks
 * connectivity, fetches the bytes through the factory's client and writes them, returning true on
 * success. On any exception it shows the error to the user, closes the dialog and returns false.
 * The folder and file-name helpers derive paths from the storage root and the current licence's
 * ship id.
 */
using System;
using System.IO;
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Storage;

namespace Chartplanner.Services.HoldingsService
{
   public class GetMedicDocumentManager : IGetMedicDocumentManager
   {
      /// <summary>
      /// Returns false instead of throwing, so callers branch on the result. The target directory
      /// is used as given and is not created here.
      /// </summary>
      public bool Get(string dirToSaveTheFileIn, GetHoldingsServiceReference.MedicDocumentType documentType)
      {
         using (new UserInteractionFactory().WaitMouseCursor)
         {
            var progess = new UserInteractionFactory().ShowProgressIndicator.ShowDialog("Medic document",
               "Check internet status", 0, 100, true, false);
            try
            {
               // An offline service raises an exception here, which skips the download and goes
               // straight to the catch block.
               new HoldingsFactory().PingOnlineHoldingService.EnsureIsOnline();

               progess.SetProgressed(10);
               progess.SetMessage("Obtain medic document");

               var doc = new HoldingsFactory().GetMedicDocumentClient.Get(documentType);
               SaveMedicDocument(dirToSaveTheFileIn, doc, documentType);

               progess.SetProgressed(100);
               progess.SetMessage("Medic document download complete");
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

      /// <summary>
      /// Picks a fixed file name for each document type and prefixes the ship id; for example, ship
      /// 42 and Certificate give "42-Medic Certificate.pdf" under path. An unlisted type throws
      /// before anything is written, and WriteAllBytes overwrites an existing file of the same
      /// name.
      /// </summary>
      string SaveMedicDocument(string path, byte[] content, MedicDocumentType documentType)
      {
         string fileName;

         switch (documentType)
         {
            case GetHoldingsServiceReference.MedicDocumentType.Certificate:
               fileName = $"Medic Certificate.pdf";
               break;
            case GetHoldingsServiceReference.MedicDocumentType.Items:
               fileName = $"Medic Items.pdf";
               break;
            case GetHoldingsServiceReference.MedicDocumentType.ItemsExcel:
               fileName = $"Medic Items.xlsx";
               break;
            case GetHoldingsServiceReference.MedicDocumentType.DestructionForm:
               fileName = $"Medic Destruction Form.pdf";
               break;
            default:
               throw new NotImplementedException($"Requested document {documentType} not supported");
         }


         var fullPath =
            Path.Combine(path, $"{LicenseFactory.Manager.CurrentLicense.ShipId}-{fileName}");

         File.WriteAllBytes(fullPath, content);

         return fullPath;
      }

      /// <summary>
      /// Each read creates the folder if it is missing, for example root/Documents/42/Medic.
      /// CreateDirectory leaves an existing folder as it is.
      /// </summary>
      public string GetMedicDocumentFolder
      {
         get
         {
            var path = Path.Combine(IO.StorageRootPath, "Documents", LicenseFactory.Manager.CurrentLicense.ShipId.ToString(), "Medic");
            Directory.CreateDirectory(path);
            return path;
         }
      }

      /// <summary>
      /// Builds the expected path of a stored document for the current ship, using the same naming
      /// as the save step, but does not check that the file exists. ItemsExcel is not among the
      /// cases handled here, so it throws NotImplementedException.
      /// </summary>
      public string GetMedicDocumentFullFileNameOfCurrentShip(MedicDocumentType documentType)
      {
         string fileName;

         switch (documentType)
         {
            case MedicDocumentType.Certificate:
               fileName = $"Medic Certificate.pdf";
               break;
            case MedicDocumentType.Items:
               fileName = $"Medic Items.pdf";
               break;
            case MedicDocumentType.DestructionForm:
               fileName = $"Medic Destruction Form.pdf";
               break;
            default:
               throw new NotImplementedException($"Requested document {documentType} not supported");
         }


         return
            Path.Combine(GetMedicDocumentFolder, $"{LicenseFactory.Manager.CurrentLicense.ShipId}-{fileName}");
      }
   }
}
