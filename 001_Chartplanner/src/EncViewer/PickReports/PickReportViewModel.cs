/*
 * Prepares a pick report for display: the title carries the formatted position, and each top-level
 * feature becomes a root item of the tree view, with its attributes and child features nested
 * below it.
 */
using System.Linq;
using Chartplanner.UserControls.TreeViews;
using Chartplanner.WpfUtils;

namespace Chartplanner.EncViewer.PickReports
{
  internal class PickReportViewModel : ObservableBase
  {
    public PickReportViewModel(PickReport pickReport)
    {
      Title = $"Pick report at {pickReport.PositionCoordinates}";

      TreeView = new TreeViewViewModel
      {
        Items = (from f in pickReport.Features
          select new PickReportTreeViewItemViewModel(f)
          as ITreeViewItemViewModel).ToList()
      };
    }

    public string Title { get; set; }
    public TreeViewViewModel TreeView { get; set; }
  }
}
