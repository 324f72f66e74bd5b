/*
 * Reads the viewer settings XML and adds display setting trees to the supplied collection. Each
 * ViewingGroup becomes a DisplaySettingViewModel. Its number is split into preset, group, subgroup
 * and setting digits, and the item is nested under the nearest header that exists. All TextGroup
 * entries go under a single "Text" root, which is added last. Each view model writes straight into
 * the S57Draw's DisplaySettings, so loading also applies the file's values to ENCX.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Chartplanner.Mapping.Data;
using ENCX;

namespace Chartplanner.EncViewer.Settings
{
  internal class SettingsFileParser
  {
    private readonly S57Draw                           _s57Draw;
    private readonly MappingEventManager               _mappingEventManager;
    /// <summary>
    /// Receives the root items: one per preset, then the text root.
    /// </summary>
    private readonly ICollection<DisplaySettingViewModel> _displaySettings;

    public SettingsFileParser(S57Draw s57Draw, MappingEventManager mappingEventManager, ICollection<DisplaySettingViewModel> displaySettings)
    {
      _s57Draw = s57Draw;
      _mappingEventManager = mappingEventManager;
      _displaySettings = displaySettings;
    }

    public void LoadSettingsFromXml(string filePath)
    {
      var xDoc = XDocument.Load(filePath);
      // Single throws unless there is exactly one ViewingGroups element. A missing attribute
      // throws on .Value, and int.Parse and bool.Parse throw on malformed text.
      var viewingGroups = xDoc.Root.Descendants("ViewingGroups").Single().Descendants("ViewingGroup");
      var viewingGroupSettings = new List<DisplaySettingViewModel>();
      foreach (var viewingGroup in viewingGroups)
      {
        var num = int.Parse(viewingGroup.Attribute("Number").Value);
        var description = viewingGroup.Attribute("Description").Value;
        var value = bool.Parse(viewingGroup.Attribute("Value").Value);
        viewingGroupSettings.Add(new DisplaySettingViewModel(num, description, value, _s57Draw.DisplaySettings, _mappingEventManager));
      }

      LoadDisplaySettings(viewingGroupSettings);

      var textGroups = xDoc.Root.Descendants("TextGroups").Single().Descendants("TextGroup");
      // The text root is constructed with false, so TextGroup[0] is switched off if it was on.
      // Once children are added, its state is derived from them.
      var textSettings = new DisplaySettingViewModel(0, "Text", false, _s57Draw.DisplaySettings, _mappingEventManager, true);
      foreach (var textGroup in textGroups)
      {
        var num = int.Parse(textGroup.Attribute("Number").Value);
        var description = textGroup.Attribute("Description").Value;
        var value = bool.Parse(textGroup.Attribute("Value").Value);
        textSettings.AddChild(new DisplaySettingViewModel(num, description, value, _s57Draw.DisplaySettings, _mappingEventManager, true));
      }

      _displaySettings.Add(textSettings);
    }

    private void LoadDisplaySettings(List<DisplaySettingViewModel> settings)
    {
      //Since the DisplaySetting structure is based on Presets instead of on Display Groups, we will use this
      //as an intermediate structure to arrange settings based on preset first, then Display Group, next Sub Group and last the Setting.

      var intermediateSettings = new List<TempSetting>();
      foreach (var setting in settings)
      {
        intermediateSettings.Add(new TempSetting(setting));
      }

      // Grouping uses the ten-thousands digit, for example 23105 goes into group 2.
      var presetGroups = intermediateSettings.GroupBy(x => x.Preset).ToList();
      foreach (var presetGroup in presetGroups)
      {
        // Each preset needs exactly one root entry whose index is a multiple of 10000, such as
        // 20000. Otherwise Single throws.
        var presetViewModel = presetGroup.Single(p => p.Group == 0 && p.SubGroup == 0 && p.Setting == 0);

        var displayGroups = presetGroup.Where(p => p.Group > 0 || p.SubGroup > 0  || p.Setting > 0).GroupBy(p => p.Group).ToList();
        foreach (var displayGroup in displayGroups)
        {
          // A group header such as 23000 is optional. SingleOrDefault returns null when it is
          // absent, but throws when there are duplicates.
          var displayGroupViewModel = displayGroup.SingleOrDefault(g => g.SubGroup == 0 && g.Setting == 0);

          var subGroups = displayGroup.Where(g => g.SubGroup > 0 || g.Setting > 0).GroupBy(g => g.SubGroup).ToList();
          foreach (var subGroup in subGroups)
          {
            // A subgroup header such as 23100 is optional in the same way.
            var subGroupViewModel = subGroup.SingleOrDefault(s => s.Setting == 0);
            var settingGroupSettingsInSubGroup = subGroup.Where(sg => sg.Setting > 0).ToList();
            foreach (var item in settingGroupSettingsInSubGroup)
            {
              // A setting attaches to the nearest existing header: its subgroup, then its group,
              // then the preset root.
              if (subGroupViewModel != null)
              {
                subGroupViewModel.DisplaySettingViewModel.AddChild(item.DisplaySettingViewModel);
              }
              else if (displayGroupViewModel != null)
              {
                displayGroupViewModel.DisplaySettingViewModel.AddChild(item.DisplaySettingViewModel);
              }
              else
              {
                presetViewModel.DisplaySettingViewModel.AddChild(item.DisplaySettingViewModel);
              }
            }

            if (subGroupViewModel != null)
            {
              if (displayGroupViewModel != null)
              {
                // A subgroup header is attached after its settings. When the group header is
                // absent, it goes directly under the preset root.
                displayGroupViewModel.DisplaySettingViewModel.AddChild(subGroupViewModel.DisplaySettingViewModel);
              }
              else
              {
                presetViewModel.DisplaySettingViewModel.AddChild(subGroupViewModel.DisplaySettingViewModel);
              }
            }
          }

          if (displayGroupViewModel != null)
          {
            presetViewModel.DisplaySettingViewModel.AddChild(displayGroupViewModel.DisplaySettingViewModel);
          }
        }

        _displaySettings.Add(presetViewModel.DisplaySettingViewModel);
      }
    }

    private class TempSetting
    {
      public TempSetting(DisplaySettingViewModel displaySettingViewModel)
      {
        DisplaySettingViewModel = displaySettingViewModel;
      }

      /// <summary>
      /// Index 23105 decodes to Preset 2, Group (23105-20000)/1000 = 3, SubGroup
      /// (23105-3000-20000)/100 = 1 and Setting 23105-100-3000-20000 = 5.
      /// </summary>
      public int Preset => DisplaySettingViewModel.Index / 10000;
      public int Group => (DisplaySettingViewModel.Index - Preset * 10000) / 1000;
      public int SubGroup => (DisplaySettingViewModel.Index - Group * 1000 - Preset * 10000) / 100;
      public int Setting => DisplaySettingViewModel.Index - SubGroup * 100 - Group * 1000 - Preset * 10000;
      public DisplaySettingViewModel DisplaySettingViewModel { get; }
    }
  }
}
