/*
 * Marks NTM corrections as corrected up to a chosen year and week, either for every publication of
 * an outfit or for a single publication. The constructor used decides which. Both constructors run
 * Initialize, which fills the year and week lists and preselects the latest in-sync week. A null
 * Publication then selects the outfit path in Ok_Click. Afterwards, open-correction counts are
 * reset on the publications involved and on every week of the shared NTM context.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Chartplanner.DbModel;
using Chartplanner.NTM;
using Chartplanner.NTM.Repository;

namespace Chartplanner.Windows
{
  public partial class WindowSetChartsAsCorrected
  {
    private readonly NtmDataContext _ntmDataContext;

    private void Initialize()
    {
      DataContext = this;
      Owner = Application.Current?.MainWindow;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      InitializeComponent();

      var ntmWeeks = new NtmFactory().Repository.AvailableNtmWeeks;

      // Offers the current year and the six years before it.
      for (var i = 0; i < 7; i++)
      {
        UpdateYear.Items.Add(DateTime.Now.Year - i);
      }

      UpdateYear.SelectedValue = ntmWeeks.GetListOfInSyncWeeks().OrderByDescending(p => p.YearWeek).First().Year;

      for (var i = 1; i < 54; i++)
      {
        UpdateWeek.Items.Add(i);
      }

      // Weeks 1 to 53 sit at indexes 0 to 52, so week 12 is index 11; Ok_Click adds the 1 back.
      UpdateWeek.SelectedIndex = ntmWeeks.GetListOfInSyncWeeks().OrderByDescending(p => p.YearWeek).First().Week - 1;
      Publication = null;
    }

    private Publication Publication { get; set; }
    private NtmOutfit NtmOutfit { get; set; }

    public WindowSetChartsAsCorrected(NtmDataContext ntmDataContext, NtmOutfit ntmOutfit)
    {
      _ntmDataContext = ntmDataContext;
      Initialize();
      NtmOutfit = ntmOutfit;
      TextLabel.Content = "Set publications as corrected until week: ";
    }

    public WindowSetChartsAsCorrected(NtmDataContext ntmDataContext, Publication publication)
    {
      _ntmDataContext = ntmDataContext;
      Initialize();
      Publication = publication;
      TextLabel.Content = "Set chart '" + publication.PublicationName + "' as corrected until week: ";
    }

    void Cancel_Click(object sender, RoutedEventArgs args)
    {
      Close();
    }

    void Ok_Click(object sender, RoutedEventArgs args)
    {
      Mouse.OverrideCursor = Cursors.Wait;
      if (Publication == null)
      {
        var updateYear = int.Parse(UpdateYear.Text);
        new SetNtmCorrectionsAsCorrectedUntilWeek().Set(NtmOutfit, updateYear, UpdateWeek.SelectedIndex + 1);
        foreach (var publication in NtmOutfit.Publication)
        {
          publication.ResetOpenCorrections();

          // Year and week fold into one number, year*100+week. For example, 2023 week 5 gives
          // 202305, which is below 2023 week 12 at 202312. A correction passes when it is
          // uncorrected and not after the chosen week.
          foreach (var correction in publication.NtmCorrection.Where(p => p.Corrected == false && !(p.Year * 100 + p.Week > int.Parse(UpdateYear.Text) * 100 + UpdateWeek.SelectedIndex + 1)))
          {
            correction.CorrectedProxy = true;
          }
        }
      }
      else
      {
        // Here every correction up to the chosen week is set, whether or not it was already
        // corrected.
        foreach (var correction in Publication.NtmCorrection.Where(p => p.Year * 100 + p.Week <= int.Parse(UpdateYear.Text) * 100 + UpdateWeek.SelectedIndex + 1))
        {
          new SetNtmCorrectionAsCorrected().Set(correction, true);
        }

        Publication.ResetOpenCorrections();
      }

      foreach (var ntmWeek in _ntmDataContext.AvailableNtmWeeks)
      {
        ntmWeek.ResetOpenCorrections();
      }

      Mouse.OverrideCursor = null;

      Close();
    }
  }
}
