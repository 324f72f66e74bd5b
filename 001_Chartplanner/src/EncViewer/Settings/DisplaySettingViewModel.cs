/*
 * Presents one ENCX display setting as a checkable tree item. The setting is a viewing group, or a
 * text group when isTextGroup is set, and is addressed by Index. A leaf reads its state straight
 * from S57DisplaySettings. A parent reports true when all children are checked, false when none
 * are, and null when mixed. Setting a value pushes it to every child and to the item's own ENCX
 * entry, then notifies the map. The display name drops parenthesized and bracketed text, and the
 * preset follows from the index range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Data;
using Chartplanner.UserControls.TreeViews;
using Chartplanner.WpfUtils;
using ENCX;

namespace Chartplanner.EncViewer.Settings
{
  internal class DisplaySettingViewModel : ObservableBase, ITreeViewItemViewModel
  {
    private readonly S57DisplaySettings _displaySettings;
    private readonly MappingEventManager _mappingEventManager;
    private bool _isExpanded;
    private readonly bool _isTextGroup;

    public DisplaySettingViewModel(int index, string name, bool isEnabled, S57DisplaySettings displaySettings, MappingEventManager mappingEventManager, bool isTextGroup = false)
    {
      _displaySettings = displaySettings;
      _mappingEventManager = mappingEventManager;
      _isTextGroup = isTextGroup;
      Index = index;
      // This goes through the setter. With no children yet, it compares against the current ENCX
      // value and writes and notifies only when they differ, so construction applies the given
      // value to ENCX.
      IsChecked = isEnabled;
      Content = GetSanitizedName(name);
      Preset = GetPreset();
    }

    public bool IsCheckable => true;
    public int Index { get; }
    public Preset Preset { get; }
    public string Content { get; }
    public ICollection<ITreeViewItemViewModel> Children { get; } = new List<ITreeViewItemViewModel>();

    public bool? IsChecked
    {
      get
      {
        if (Children.Count == 0)
        {
          return GetEncxSetting();
        }

        var childrenValue = Children.All(s => s.IsChecked != null && s.IsChecked.Value);
        // Children [true, false]: childrenValue is false and a checked child exists, so the result
        // is null. Children [false, false]: no child is checked or mixed, so the result is false.
        return childrenValue || !Children.Any(s => s.IsChecked == null || s.IsChecked.Value) ? childrenValue : (bool?) null;
      }
      set
      {
        // Clicking a mixed item checks it, and a null value is treated as unchecked, so only true
        // or false is ever written.
        if (IsChecked == null)
        {
          value = true;
        }

        if (value == null)
        {
          value = false;
        }

        if (IsChecked == value)
          return;

        using (new VisualActionsSuspender())
        {
          foreach (var setting in Children)
          {
            // Each child setter writes its own entry and notifies. Through the AddChild
            // subscription, it also re-raises this parent's IsChecked.
            setting.IsChecked = value;
          }
          // A parent also writes its own entry. For the text root built by the parser, that is
          // TextGroup[0].
          SetEncxSetting(value.Value);
          RaisePropertyChanged();
          _mappingEventManager.InvokeEncViewerSettingsChanged();
        }
      }
    }

    public bool IsExpanded
    {
      get
      {
        return _isExpanded;
      }
      set
      {
        if (_isExpanded == value) return;
        _isExpanded = value;
        RaisePropertyChanged();
      }
    }

    public void AddChild(DisplaySettingViewModel child)
    {
      Children.Add(child);
      // Re-raising lets bindings re-read the parent's derived tri-state whenever any child
      // changes.
      child.PropertyChanged += (sender, e) =>
      {
        if (e.PropertyName == "IsChecked")
        {
          RaisePropertyChanged(nameof(IsChecked));
        }
      };
    }

    /// <summary>
    /// Unlike the setter, this skips the unchanged-value check and the settings-changed
    /// notification. Cast assumes every child was added through AddChild.
    /// </summary>
    public void ForceSetIsChecked(bool value)
    {
      foreach (var child in Children.Cast<DisplaySettingViewModel>())
      {
        child.ForceSetIsChecked(value);
      }

      SetEncxSetting(value);
      RaisePropertyChanged(nameof(IsChecked));
    }

    private string GetSanitizedName(string name)
    {
      // "Buoys (lateral) [A]" becomes "Buoys  " after both removals, then "Buoys" once double
      // spaces are removed and the result is trimmed. Any double space is removed entirely, so "A
      // B" becomes "AB".
      return Regex.Replace(Regex.Replace(name, @"\(.*?\)", ""), @"\[.*?\]", "").Replace("  ", "").Replace(" ,", ",").Trim();
    }

    private bool GetEncxSetting()
    {
      if (_isTextGroup)
        return _displaySettings.TextGroup[Index];
      return _displaySettings[Index];
    }

    private void SetEncxSetting(bool value)
    {
      if (_isTextGroup)
        _displaySettings.TextGroup[Index] = value;
      else
        _displaySettings[Index] = value;
    }

    private Preset GetPreset()
    {
      if (_isTextGroup)
        return Preset.Text;

      // Index 23105 falls below 30000 and maps to Standard. Index 90000 or above maps to AmlOther,
      // and any index below 20000, including a negative one, maps to Base.
      switch (Index)
      {
        case var presetIndex when presetIndex < 20000:
          return Preset.Base;
        case var presetIndex when presetIndex < 30000:
          return Preset.Standard;
        case var presetIndex when presetIndex < 40000:
          return Preset.Full;
        case var presetIndex when presetIndex < 60000:
          return Preset.Aio;
        case var presetIndex when presetIndex < 90000:
          return Preset.Aml;
      }

      return Preset.AmlOther;
    }
  }
}
