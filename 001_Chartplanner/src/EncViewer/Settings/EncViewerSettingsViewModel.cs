/*
 * Binds the chart display settings of the shared ENCX S57Draw to the settings view and saves them
 * as an XML file. On construction it loads that file; if the file is absent it first writes one
 * from ENCX's current settings. It then fills the display-setting list through SettingsFileParser
 * and, for a newly written file, applies defaults. Each property reads straight from
 * S57Draw.DisplaySettings and writes through UpdateProperty, which raises PropertyChanged for the
 * calling property and tells the MappingEventManager that settings changed. Layer checkboxes are
 * grouped by Preset: SetPreset checks entries up to the chosen preset, while ShowText and ShowAio
 * toggle every entry of one preset value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Chartplanner.Mapping.Data;
using Chartplanner.UserControls.TreeViews;
using Chartplanner.WpfUtils;
using ENCX;

namespace Chartplanner.EncViewer.Settings
{
	internal class EncViewerSettingsViewModel : ObservableBase
	{
		/// <summary>
		/// Filled by SettingsFileParser inside LoadSettings; empty until then.
		/// </summary>
		private readonly ICollection<DisplaySettingViewModel> _displaySettings = new List<DisplaySettingViewModel>();
		private readonly MappingEventManager _mappingEventManager;
		private readonly S57Draw _s57Draw;

		public EncViewerSettingsViewModel(MappingEventManager mappingEventManager)
		{
			_mappingEventManager = mappingEventManager;
			_s57Draw = EncViewerLibrary.GetS57Draw();

			// Must run before the tree is built, since the tree filters the list that this call
			// fills.
			LoadSettings();
			// The tree shows only entries whose preset is above Base and at most Full.
			DisplaySettingsViewModel = new TreeViewViewModel()
			{
				Items = _displaySettings.Where(x => x.Preset > Preset.Base).Where(x => x.Preset <= Preset.Full).ToList<ITreeViewItemViewModel>()
			};
		}

		public TreeViewViewModel DisplaySettingsViewModel { get; }

		/// <summary>
		/// Each read returns a new RelayCommand instance.
		/// </summary>
		public ICommand BasePresetCommand => new RelayCommand(_ => SetPreset(Preset.Base));

		public ICommand StandardPresetCommand => new RelayCommand(_ => SetPreset(Preset.Standard));

		public ICommand FullPresetCommand => new RelayCommand(_ => SetPreset(Preset.Full));

		public int NumDepthZones
		{
			get => _s57Draw.DisplaySettings.NumDepthZones;
			// No range check here; the view offers NumDepthZonesPossibleValues.
			set => UpdateProperty(() => _s57Draw.DisplaySettings.NumDepthZones = value);
		}

		public double SafetyDepthMetres
		{
			get => _s57Draw.DisplaySettings.SafetyDepthMetres;
			set
			{
				// Negative input is stored as 0, e.g. -2.5 becomes 0; every contour setter below
				// does the same.
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.SafetyDepthMetres = value);
			}
		}

		public double SafetyContourMetres
		{
			get => _s57Draw.DisplaySettings.SafetyContourMetres;
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.SafetyContourMetres = value);
			}
		}

		public double ShallowContourMetres
		{
			get => _s57Draw.DisplaySettings.ShallowContourMetres;
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.ShallowContourMetres = value);
			}
		}
		public double DeepContourMetres
		{
			get => _s57Draw.DisplaySettings.DeepContourMetres;
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.DeepContourMetres = value);
			}
		}

		public double VeryShallowContourMetres
		{
			get => _s57Draw.DisplaySettings.VeryShallowContourMetres;
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.VeryShallowContourMetres = value);
			}
		}

		public double SlightlyShallowContourMetres
		{
			get => _s57Draw.DisplaySettings.SlightlyShallowContourMetres;
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.SlightlyShallowContourMetres = value);
			}
		}

		public double SlightlyDeepContourMetres
		{
			get => _s57Draw.DisplaySettings.SlightlyDeepContourMetres;
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.SlightlyDeepContourMetres = value);
			}
		}

		public double VeryDeepContourMetres
		{
			get => _s57Draw.DisplaySettings.VeryDeepContourMetres;
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				UpdateProperty(() => _s57Draw.DisplaySettings.VeryDeepContourMetres = value);
			}
		}

		public bool SymbolisedAreaBoundaries
		{
			get => _s57Draw.DisplaySettings.SymbolisedAreaBoundaries;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.SymbolisedAreaBoundaries = value);
		}

		public bool FullLengthLightSectorLines
		{
			get => _s57Draw.DisplaySettings.FullLengthLightSectorLines;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.FullLengthLightSectorLines = value);
		}

		public bool OverscaleIndicator
		{
			get => _s57Draw.DisplaySettings.OverscaleIndicator;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.OverscaleIndicator = value);
		}

		public bool SimplifiedSymbols
		{
			get => _s57Draw.DisplaySettings.SimplifiedSymbols;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.SimplifiedSymbols = value);
		}

		public bool IgnoreScamin
		{
			get => _s57Draw.DisplaySettings.IgnoreScamin;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.IgnoreScamin = value);
		}
		
		public bool DeclutterOverlappingCells
		{
			get => _s57Draw.DisplaySettings.DeclutterOverlappingCells;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.DeclutterOverlappingCells = value);
		}

		public bool ShowOverlappingCellAreas
		{
			get => _s57Draw.DisplaySettings.ShowOverlappingCellAreas;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.ShowOverlappingCellAreas = value);
		}

		public bool HighlightDateDependent
		{
			get => _s57Draw.DisplaySettings.HighlightDateDependent;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.HighlightDateDependent = value);
		}

		public bool ShowIsolatedDangersInShallowWater
		{
			get => _s57Draw.DisplaySettings.ShowIsolatedDangersInShallowWater;
			set => UpdateProperty(() => _s57Draw.DisplaySettings.ShowIsolatedDangersInShallowWater = value);
		}

		/// <summary>
		/// Choices offered for NumDepthZones.
		/// </summary>
		public ObservableCollection<int> NumDepthZonesPossibleValues { get; } = new ObservableCollection<int>()
		{
			2,
			4,
			8
		};

		public bool ShowText
		{
			// True only if every Text entry's IsChecked is exactly true; with no Text entries, All
			// returns true.
			get => _displaySettings.Where(x => x.Preset == Preset.Text).All(x => x.IsChecked == true);
			set => UpdateProperty(() => SetLayer(Preset.Text, value));
		}

		public bool ShowAio
		{
			// First throws if the list has no Aio entry.
			get => _displaySettings.First(x => x.Preset == Preset.Aio).IsChecked == true;
			set => UpdateProperty(() => SetLayer(Preset.Aio, value));
		}

		/// <summary>
		/// Visible only when the ENC subscription type is Avcs.
		/// </summary>
		public bool IsShowAioVisible => Manager.DatasetDownloaderManager.EncFactory.EncMonitor.SubscriptionType == Manager.DatasetDownloaderManager.EncSubscriptionType.Avcs;

		public void SaveXml()
		{
			var encviewerSettingsFilePath = EncViewerLibrary.SettingsXmlFilePath;
			// Overwrites the file with ENCX's current settings XML.
			File.WriteAllText(encviewerSettingsFilePath, _s57Draw.DisplaySettings.XML);
		}

		private void LoadSettings()
		{
			var encviewerSettingsFilePath = EncViewerLibrary.SettingsXmlFilePath;
			var fileFound = File.Exists(encviewerSettingsFilePath);

			// A missing file is created from ENCX's own current settings, so the read below always
			// finds one.
			if (!fileFound)
			{
				SaveXml();
			}

			var generatedXmlSettingsFromEncx = File.ReadAllText(encviewerSettingsFilePath);
			// Pushes the file's XML back into ENCX before the parser builds the layer list from
			// it.
			_s57Draw.DisplaySettings.XML = generatedXmlSettingsFromEncx;

			var parser = new SettingsFileParser(_s57Draw, _mappingEventManager, _displaySettings);
			parser.LoadSettingsFromXml(encviewerSettingsFilePath);

			// Defaults are applied only on the run that created the file; later runs keep the
			// saved choices.
			if (!fileFound)
			{
				SetDefaultSettings();
			}

			// A null property name, the INotifyPropertyChanged convention for all properties,
			// refreshes every binding after loading.
			RaisePropertyChanged(null);
		}

		/// <summary>
		/// Each assignment goes through its property setter, so each raises a change notification
		/// and a settings-changed event. The file is not saved here; the new values reach disk only
		/// through a later SaveXml.
		/// </summary>
		private void SetDefaultSettings()
		{
			OverscaleIndicator = true;
			ShowOverlappingCellAreas = true;
			DeclutterOverlappingCells = true;
			SimplifiedSymbols = false;
			SymbolisedAreaBoundaries = true;
			FullLengthLightSectorLines = false;
			IgnoreScamin = false;
			ShowIsolatedDangersInShallowWater = false;
			HighlightDateDependent = false;
			ShowText = false;
			ShowAio = false;

			SetPreset(Preset.Standard);
		}

		private void SetPreset(Preset preset)
		{
			// Ladder rule: SetPreset(Standard) checks entries whose preset is at most Standard and
			// unchecks those above it, up to Full.
			foreach (var displaySetting in _displaySettings.Where(x => x.Preset <= Preset.Full).ToList())
			{
				displaySetting.ForceSetIsChecked(displaySetting.Preset <= preset);
			}

			// Fires one notification after all checkboxes are set, rather than one per entry.
			_mappingEventManager.InvokeEncViewerSettingsChanged();
		}

		private void SetLayer(Preset preset, bool value)
		{
			foreach (var displaySetting in _displaySettings
						.Where(x => x.Preset == preset)
						.ToList())
			{
				displaySetting.ForceSetIsChecked(value);
			}

			_mappingEventManager.InvokeEncViewerSettingsChanged();
		}

		/// <summary>
		/// CallerMemberName supplies the property name, so setting IgnoreScamin raises
		/// PropertyChanged("IgnoreScamin"). For ShowText and ShowAio the settings-changed event
		/// fires twice, once in SetLayer and once here.
		/// </summary>
		private void UpdateProperty(Action updateAction, [CallerMemberName] string callerMember = "")
		{
			updateAction.Invoke();
			RaisePropertyChanged(callerMember);
			_mappingEventManager.InvokeEncViewerSettingsChanged();
		}
	}
}
