/*
 * Dialog that sets IsOk only when the entered outfit name is non-empty and not already used; the
 * caller reads IsOk after the window closes, and the name stays in the OutfitName box.
 */
using System;
using System.Linq;
using System.Windows;
using Chartplanner.DbModel;
using Chartplanner.Manager;
using DatabaseManager = Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Windows
{
  public partial class WindowAddNtmOutfit
  {

    public bool IsOk;

    public WindowAddNtmOutfit()
    {
      Owner = Application.Current?.MainWindow;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      InitializeComponent();
    }

    void Cancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    void Ok_Click(object sender, RoutedEventArgs e)
    {
      if (String.IsNullOrEmpty(OutfitName.Text))
      {
        (new UserInteractionFactory()).InformUser.Inform(new InformUserRequest { Title = "Outfitname", Message = "Outfitname cannot be empty" });
        return;
      }

      // Both sides are lowered before comparing, so "Main" clashes with an existing "MAIN"; an
      // empty name never reaches this query.
      if (DatabaseManager.DatabaseConnectionManager.Entities.NtmOutfit.Any(s => s.Name.ToLower() == OutfitName.Text.ToLower()))
      {
        (new UserInteractionFactory()).InformUser.Inform(new InformUserRequest { 
          Title = "Outfitname", 
          Message = "The outfit '" + OutfitName.Text + "' already exists. " + Environment.NewLine + "Please use another name or delete the existing one and add again.",
        });
        return;
      }

      // Set before Close so the caller sees true; Cancel and the window's own close button leave
      // it false.
      IsOk = true;
      Close();
    }
  }
}
