/*
 * Edits the vessel's default settings through a view model whose properties read and write
 * VesselSettingsManager directly, keeping no copy of their own. Each setter compares the new value
 * with the stored one and only saves and raises PropertyChanged when they differ, so re-entering
 * the same value triggers neither; turn radius and the two cross-track distances are clamped
 * first.
 */
using System.Collections.Generic;
using System.Windows;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using Chartplanner.WpfUtils;
using System;
using System.Linq;
using System.Windows.Documents;
using System.Data;
using System.Security.Policy;
using System.Runtime.CompilerServices;

namespace Chartplanner.Windows
{
    /// <summary>
    /// Interaction logic for ShipSettingsWindow.xaml
    /// </summary>
    public partial class ShipSettingsWindow : WindowBase
    {
        public ShipSettingsWindow()
        {
            Owner = Application.Current?.MainWindow;
            // The data context is set before InitializeComponent, so it is already in place when
            // the XAML elements and their bindings are created.
            DataContext = new ShipSettingsViewModel();
            InitializeComponent();
        }
    }

    internal class ShipSettingsViewModel : ObservableBase
    {
        /// <summary>
        /// Reads the stored setting on every get rather than caching it, so the getter always
        /// returns what VesselSettingsManager currently holds.
        /// </summary>
        public int Speed
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultSpeed); }
            set { if (VesselSettingsManager.GetSetting(v => v.DefaultSpeed) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultSpeed = value);
                    RaisePropertyChanged(nameof(Speed)); }
            }
        }

        public List<LegType> LegTypes
        {
            // Builds a new list of every LegType value on each read, giving the choices for
            // SelectedLegType.
            get { return System.Enum.GetValues(typeof(LegType)).Cast<LegType>().ToList(); }
        }

        public LegType SelectedLegType
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultLegType); }
            set { if (VesselSettingsManager.GetSetting(v => v.DefaultLegType) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultLegType = value);
                    RaisePropertyChanged(nameof(SelectedLegType)); }
            }
        }

        public decimal TurnRadius
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultTurnRadius); }
            set {
                // Clamped into 0..5 before the comparison, so 7.5 is saved as 5 and -1 as 0; if
                // the stored value already equals the clamped one, nothing is saved or raised.
                if (value > 5) { value = 5; }
                if (value < 0) { value = 0; }
                if (VesselSettingsManager.GetSetting(v => v.DefaultTurnRadius) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultTurnRadius = value);
                    RaisePropertyChanged(nameof(TurnRadius)); }
            }
        }

        public decimal PortsideXtd
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultPortsideXtd); }
            set {
                // Same clamping as TurnRadius but into 0..10: 12 becomes 10.
                if (value > 10) { value = 10; }
                if (value < 0) { value = 0; }
                if (VesselSettingsManager.GetSetting(v => v.DefaultPortsideXtd) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultPortsideXtd = value);
                    RaisePropertyChanged(nameof(PortsideXtd));
                }
            }
        }

        public decimal StarboardXtd
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultStarboardXtd); }
            set {
                // Uses the same 0..10 range as PortsideXtd, kept as a separate setting for the
                // starboard side.
                if (value > 10) { value = 10; }
                if (value < 0) { value = 0; }
                if (VesselSettingsManager.GetSetting(v => v.DefaultStarboardXtd) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultStarboardXtd = value);
                    RaisePropertyChanged(nameof(StarboardXtd));
                }
            }
        }

        public decimal SafetyContour
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultSafetyContour); }
            // Unlike the values above, no range is enforced here, so any decimal, negative
            // included, is stored as given.
            set { if (VesselSettingsManager.GetSetting(v => v.DefaultSafetyContour) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultSafetyContour = value);
                    RaisePropertyChanged(nameof(SafetyContour)); }
            }
        }

        public decimal DraughtForward
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultDraughtForward); }
            // Forward and aft draughts are separate settings with no check between them or on
            // their range.
            set { if (VesselSettingsManager.GetSetting(v => v.DefaultDraughtForward) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultDraughtForward = value);
                    RaisePropertyChanged(nameof(DraughtForward)); }
            }
        }

        public decimal DraughtAft
        {
            get { return VesselSettingsManager.GetSetting(v => v.DefaultDraughtAft); }
            set { if (VesselSettingsManager.GetSetting(v => v.DefaultDraughtAft) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultDraughtAft = value);
                    RaisePropertyChanged(nameof(DraughtAft)); }
            }
        }

        public decimal Masthead
        {
            // Stored under DefaultMastHead; the property name differs only in casing.
            get { return VesselSettingsManager.GetSetting(v => v.DefaultMastHead); }
            set { if (VesselSettingsManager.GetSetting(v => v.DefaultMastHead) != value)
                {
                    VesselSettingsManager.SaveSetting(v => v.DefaultMastHead = value);
                    RaisePropertyChanged(nameof(Masthead)); }
            }
        }
    }
}
