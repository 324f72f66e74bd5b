/*
 * Turns a pick report feature tree into read-only tree view items. A feature item shows its
 * description, lists its attributes first and its child features after, and each of those becomes
 * a nested item. An attribute item is a leaf showing "Name: Value".
 */
using System.Collections.Generic;
using Chartplanner.UserControls.TreeViews;
using Chartplanner.WpfUtils;

namespace Chartplanner.EncViewer.PickReports
{
  internal class PickReportTreeViewItemViewModel : ObservableBase, ITreeViewItemViewModel
  {
    private bool _isExpanded;
    public bool?                                      IsChecked               { get; set; } = false;
    public ICollection<ITreeViewItemViewModel>        Children                { get; } = new List<ITreeViewItemViewModel>();

    public PickReportTreeViewItemViewModel(PickReportFeature pickReportFeature)
    {
      Content = pickReportFeature.Description;

      foreach (var pickReportAttribute in pickReportFeature.Attributes)
      {
        Children.Add(new PickReportTreeViewItemViewModel(pickReportAttribute));
      }

      foreach (var pickReportChildFeature in pickReportFeature.Children)
      {
        Children.Add(new PickReportTreeViewItemViewModel(pickReportChildFeature));
      }
    }

    public PickReportTreeViewItemViewModel(PickReportAttribute pickReportAttribute)
    {
      Content = $"{pickReportAttribute.Name}: {pickReportAttribute.Value}";
    }

    public bool IsExpanded
    {
      get
      {
        return _isExpanded;
      }
      set
      {
        // Returning early on an unchanged value avoids raising a redundant PropertyChanged when
        // the view writes the same expansion state back.
        if (_isExpanded == value) return;
        _isExpanded = value;
        RaisePropertyChanged();
      }
    }

    public bool IsCheckable => false;

    public string Content { get; }
  }
}
