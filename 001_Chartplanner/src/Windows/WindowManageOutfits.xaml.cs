/*
 * Keeps the NTM outfits in the shared database context in step with the user. Grid edits are saved
 * when the window closes. Importing a DOF file makes the stored outfits and their publications
 * mirror the file: outfits are matched by name and publications by name and type, outfits the file
 * lacks are deleted, and a Default outfit is added if none remain. NtmView must be set before an
 * import, which ends by notifying its outfit lists.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Chartplanner.DbModel;
using Chartplanner.Manager;
using DatabaseManager = Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.NTM;
using Chartplanner.Utils.IO;

namespace Chartplanner.Windows
{
  public partial class WindowManageOutfits
  {
    public WindowManageOutfits()
    {
      Owner = Application.Current?.MainWindow;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      InitializeComponent();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // Persists every pending change in the shared context, including cell edits made in the
      // grid, whenever the window closes.
      DatabaseManager.DatabaseConnectionManager.Entities.SaveChanges();
    }

    private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
    {
      // Lookup for the source to be DataGridCell
      if (e.OriginalSource.GetType() == typeof(DataGridCell))
      {
        // Any cell outside the Active column enters edit mode on first focus, so one click starts
        // editing; the Active column keeps the default behaviour.
        if (((DataGridCell)e.OriginalSource).Column.Header.ToString() != "Active")
        {
          // Starts the Edit on the row;
          DataGrid grd = (DataGrid)sender;
          grd.BeginEdit(e);
        }
      }
    }

    public NtmDataContext NtmView { get; set; }

    private void ImportPublicationsFromDofFile(object sender, RoutedEventArgs e)
    {
      // Answering No returns before the file dialog opens, so nothing is read or changed.
      if ((new UserInteractionFactory()).AskUser.Question("Are you sure?", "When you import an DOF file all your outfits will be lost." + Environment.NewLine +
                                                                      "Do you want to continue?", false, false) == DialogResultEnum.No)
        return;

      string choosenFileName;
      IoFactory ioFactory = new IoFactory();
      if (!ioFactory.Controller.OpenFileDialogController.ShowDialog(new Helper.Utils.OpenFileDialogRequest {Filter = string.Format("Dof file (*{0})|*{0}", ".dof") }, out choosenFileName))
        return;

      using (new UserInteractionFactory().WaitMouseCursor)
      {
        System.Collections.Generic.List<NtmOutfit> outfits;
        try
        {
          outfits = ReadDofFile.ReadNtmOutfit(choosenFileName);
        }
        catch (ReadDofFileException ex)
        {
          (new UserInteractionFactory()).InformUser.Inform(new InformUserRequest { Message = ex.Message, Title = "Error reading DOF file" });
          return;
        }
        catch (Exception ex)
        {
          new UserInteractionFactory().Error.Show("An unexpected error occured when reading file " + choosenFileName, ex);
          return;
        }

        // For each outfit in the file, create it if no stored outfit has that name; otherwise copy
        // the file's IsActive flag onto the stored one.
        foreach (var ntmOutfit in outfits)
        {
          NtmOutfit outfit = DatabaseManager.DatabaseConnectionManager.Entities.NtmOutfit.FirstOrDefault(p => p.Name == ntmOutfit.Name);
          if (outfit == null)
          {
            outfit = new NtmOutfit() { IsActive = ntmOutfit.IsActive, Name = ntmOutfit.Name };
            DatabaseManager.DatabaseConnectionManager.Entities.NtmOutfit.Add(outfit);
            DatabaseManager.DatabaseConnectionManager.Entities.SaveChanges();
          }
          else if (outfit.IsActive != ntmOutfit.IsActive)
          {
            outfit.IsActive = ntmOutfit.IsActive;
          }

          foreach (var ntmPublication in ntmOutfit.Publication)
          {
            // A file publication is added only if the outfit has none with the same name and type,
            // so importing the same file twice adds nothing the second time.
            if (outfit.Publication.FirstOrDefault(p => (p.PublicationName == ntmPublication.PublicationName && p.Type == ntmPublication.Type)) == null)
              outfit.PublicationProxy.Add(ntmPublication);
          }

          // ToList takes a snapshot so the removals do not alter the collection being enumerated;
          // publications absent from the file are detached.
          foreach (var publication in outfit.Publication.ToList().Where(publication => !ntmOutfit.Publication.Any(p => publication.PublicationName == p.PublicationName && publication.Type == p.Type)))
          {
            outfit.PublicationProxy.Remove(publication);
          }
        }

        foreach (var dbNtmOutfit in DatabaseManager.DatabaseConnectionManager.Entities.NtmOutfit.ToList())
        {
          // Stored outfits whose name matches no outfit in the file are emptied of publications
          // and then deleted, so the database ends up matching the file.
          if (!outfits.Any(p => p.Name == dbNtmOutfit.Name))
          {
            foreach (var publications in dbNtmOutfit.Publication.ToList())
            {
              dbNtmOutfit.PublicationProxy.Remove(publications);
            }
            DatabaseManager.DatabaseConnectionManager.Entities.NtmOutfit.Remove(dbNtmOutfit);
          }
        }

        DatabaseManager.DatabaseConnectionManager.Entities.SaveChanges();

        // If the file held no outfits, everything was deleted, so an active Default outfit is
        // created to keep at least one.
        if (DatabaseManager.DatabaseConnectionManager.Entities.NtmOutfit.Count() < 1)
        {
          DatabaseManager.DatabaseConnectionManager.Entities.NtmOutfit.Add(new NtmOutfit() { IsActive = true, Name = "Default" });
          DatabaseManager.DatabaseConnectionManager.Entities.SaveChanges();
        }

        NtmView.Outfit.RaisePropertyChanged("AllOutfits");
        NtmView.Outfit.RaisePropertyChanged("AvailableOutfits");
      }
    }
    
    /// <summary>
    /// Writes through the DOF writer, with type NtmSync, to the path picked in the save dialog,
    /// which defaults to Ntmoutfit.dof; a cancelled dialog writes nothing.
    /// </summary>
    private void ExportPublicationsToDofFile(object sender, RoutedEventArgs e)
    {
      // Configure save file dialog box
      SaveFileDialogRequest dialogRequest = new SaveFileDialogRequest()
      {
        Filter = "Order files (*.dof)|*.dof|All files (*.*)|*.*",  // Filter files by extension
        FilterIndex = 1,
        RestoreDirectory = true,
        FileName = "Ntmoutfit.dof"
      };

      // Show save file dialog box.
      var response = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(dialogRequest);

      // Process save file dialog box results

      if (response.RunSuccessful)
      {
        // Save document
        new WriteDofFileFactory().WriteDofFile.Write(response.ChoosenFileName, DofType.NtmSync, "", "0", "0", null, null, null, "000000", "0", false);
      }

    }
  }
}
