/*
 * Backs a WPF notices-to-mariners screen: it searches notice corrections in the shared database by
 * chart or by notice number, tracks the selected week, and lazily loads that week's section and
 * other-provider lists. Picking a section or provider resolves a PDF path and hands it to
 * subscribers through NtmProviderChanged. Initialize must run first, because it creates the
 * OutfitContext that later members read without a null check. When that outfit's CurrentOutfit
 * changes, the week list is rebuilt and the selection is cleared, which also empties the cached
 * section lists. Dispose unhooks the outfit handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Chartplanner.DbModel;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.NTM.Repository;
using Chartplanner.WpfUtils;
using Chartplanner.NTM;
using Chartplanner.Windows;
using System.ComponentModel;
using Chartplanner.Manager.Logmanager;
using System.Threading;

namespace Chartplanner.NTM
{
    /// <summary>
    /// View model that raises property-change notifications through ObservableBase, so bound views
    /// refresh when its state changes.
    /// </summary>
    public class NtmDataContext : ObservableBase, IDisposable
    {
        public delegate void ShowTpKmlEventHandler();
        public delegate void HideTpKmlEventHandler();
        public delegate void CloseDetailViewEventHandler();

        private int _searchNmYear;
        private string _searchDescription;        
        private int _minNmYear;
        /// <summary>
        /// Zero means the newest year has not been read yet; MaxNmYear fills it on first access.
        /// </summary>
        public int _maxnmYear;
        private ICommand _searchNmNumberCommand;
        private ICommand _searchChartsForNmCommand;
        private bool _tandpOnGlobe;
        private const string UkhoDisclaimerText = "Reproduced from Admiralty Digital Products by permission of The Keeper of Public Records and the UK Hydrographic Office under license number: HO 121/140121/07\r\nThis digital form of Admiralty Notices to Mariners is published by the UK Hydrographic Office (UKHO) and is accepted by the UK Maritime & Coastguard Agency (MCA) for the purposes of complying with the carriage requirement for Notices to Mariners under Regulation 20 of the Safety of Life at Sea (SOLAS) Convention and the Merchant Shipping (Carriage of Nautical Publications) Regulations 1998.\r\nWhilst the UKHO guarantees the accuracy and reliability of the Notices to Mariners information at the moment of first publication, the UKHO does not accept any responsibility whatsoever for the accuracy and/or reliability of the information as displayed or printed on the user's equipment.\r\n\r\n© British Crown Copyright. All rights reserved. Admiralty Notices to Mariners may not be sold, either in whole or part, reproduced, stored in a retrieval system or transmitted in any form by any means, electronic, mechanical, photocopying, recording or otherwise without prior permission of the Crown. Prior Permission to reproduce Admiralty Notices to Mariners should be sought from the Copyright Manager at the United Kingdom Hydrographic Office, Admiralty Way, Taunton, TA1 2DN, United Kingdom.\r\nThe information produced by the digital Notice to Mariners Service is for use aboard the vessel for which the Subscription is valid and may not be copied, sold or otherwise distributed for any other purpose.";
        /// <summary>
        /// Set after the disclaimer has been shown once, so later calls skip it unless they force
        /// it.
        /// </summary>
        private bool _ukhoAccepted;
        private NtmMode _ntmMode;     
        private bool _ntmDetailedList;
        private bool _showOpenCorrections;        
        private bool _invalidPassword;
        private IMainModel _mainModel;
        private List<NtmWeekDataContext> _availableNtmWeeks;
        private NtmWeekDataContext _selectedNtmWeek;
        private Dictionary<string, string> _availableNtmSections;
        private Dictionary<string, string> _availableOtherNtm;

        /// <summary>
        /// The setter raises no notification, so the search methods raise "SearchNmCorrections"
        /// themselves after assigning it.
        /// </summary>
        public List<NtmCorrection> SearchNmCorrections { get; set; }

        public int SearchNmYear
        {
            get { return _searchNmYear; }
            set
            {
                if (_searchNmYear != value)
                {
                    _searchNmYear = value;
                    RaisePropertyChanged("SearchNmYear");
                }
            }
        }
        /// <summary>
        /// True after a search by chart and false after a search by notice number. It raises no
        /// change notification.
        /// </summary>
        public bool SearchedNmForChart { get; set; }
        public string SearchDescription
        {
            get
            {
                // A null value is turned into an empty string, so bindings never receive null.
                if (_searchDescription == null)
                {
                    _searchDescription = "";
                }
                return _searchDescription;
            }
            set
            {
                _searchDescription = value;
                RaisePropertyChanged("SearchDescription");
            }
        }

        public int MinNmYear
        {
            get
            {
                // Zero acts as "not loaded". The query sorts the distinct years newest first and
                // takes Last, which is the smallest year: years 2021, 2022, 2023 are ordered 2023,
                // 2022, 2021, giving 2021. Last throws InvalidOperationException if there are no
                // correction rows.
                if (_minNmYear == 0)
                {
                    _minNmYear = DatabaseConnectionManager.Entities.NtmCorrection.Select(p => p.Year).Distinct().OrderByDescending(p => p).AsEnumerable().Last();
                }
                return _minNmYear;
            }
        }
        public int MaxNmYear
        {
            get
            {
                if (_maxnmYear == 0)
                {
                    // First of the descending distinct years is the newest year. On first load it
                    // also becomes SearchNmYear, so the notice search defaults to the newest year
                    // once this property is read.
                    _maxnmYear = DatabaseConnectionManager.Entities.NtmCorrection.Select(p => p.Year).Distinct().OrderByDescending(p => p).AsEnumerable().First();
                    SearchNmYear = _maxnmYear;
                }
                return _maxnmYear;
            }
        }

        public ICommand SearchNmNumberCommand
        {
            // The command is created once and cached. Its parameter is cast to string and must be
            // the chart number.
            get { return _searchNmNumberCommand ?? (_searchNmNumberCommand = new RelayCommand(param => SearchNmForChart((string)param))); }
        }

        public void SearchNmForChart(string searchChartNumber)
        {
            // The chart number is upper-cased so the name match is exact. A null argument throws
            // here.
            var chart = searchChartNumber.ToUpper();
            // Matching rows are loaded first and then sorted in memory: newest YearWeek first,
            // then by Notice in string order within a week.
            SearchNmCorrections =
                    DatabaseConnectionManager.Entities.NtmCorrection.Where(p => p.Publication.PublicationName == chart).ToList().OrderByDescending(p => p.YearWeek).ThenBy(p => p.Notice).ToList();
            RaisePropertyChanged("SearchNmCorrections");
            SearchDescription = "Notices for chart " + chart;
            SearchedNmForChart = true;
        }

        public ICommand SearchChartsForNmCommand
        {
            get
            {
                return _searchChartsForNmCommand ??
                       (_searchChartsForNmCommand = new RelayCommand(param => SearchChartsForNm((string)param)));
            }
        }
        public void SearchChartsForNm(string searchNmNumber)
        {
            // Removes every "T" and "P" from both the stored notice and the input before
            // comparing, so "1234", "1234T" and "1234P" all match each other. Only rows from
            // SearchNmYear are included.
            SearchNmCorrections =
                DatabaseConnectionManager.Entities.NtmCorrection.Where(p => p.Year == SearchNmYear && p.Notice.Replace("T", "").Replace("P", "") == searchNmNumber.Replace("T", "").Replace("P", "")).ToList().OrderByDescending(p => p.YearWeek).ToList();
            // Substring(2, 2) keeps the last two digits of a four-digit year, so notice 1234 in
            // 2023 gives "Charts effected by notice 1234/23". A year with fewer than four digits
            // throws ArgumentOutOfRangeException.
            SearchDescription = "Charts effected by notice " + searchNmNumber + "/" + SearchNmYear.ToString().Substring(2, 2);
            RaisePropertyChanged("SearchNmCorrections");
            SearchedNmForChart = false;
        }

        public event ShowTpKmlEventHandler ShowTpKmlEvent;
        private void RaisShowTpKmlEvent()
        {
            // Does nothing when no handler is attached.
            ShowTpKmlEvent?.Invoke();
        }

        public event HideTpKmlEventHandler HideTpKmlEvent;
        private void RaisHideTpKmlEvent()
        {
            HideTpKmlEvent?.Invoke();
        }

        public bool TandPOnGlobe
        {
            get { return _tandpOnGlobe; }
            set
            {
                if (_tandpOnGlobe != value)
                {
                    _tandpOnGlobe = value;
                    RaisePropertyChanged("TandPOnGlobe");
                }
                // The show or hide event fires on every assignment, even when the value is
                // unchanged, so setting the same value again re-sends it.
                if (_tandpOnGlobe)
                {
                    RaisShowTpKmlEvent();
                    return;
                }
                RaisHideTpKmlEvent();
            }
        }
        public void ShowUkhoDisclaimer(bool forceDisplay)
        {
            // Returns without showing anything if the disclaimer was already shown and the call is
            // not forced, or whenever the DistributorChartplanner setting is true.
            if ((_ukhoAccepted && !forceDisplay) || GlobalSettingsManager.GetSetting(s => s.DistributorChartplanner))
            {
                return;
            }
            var request = new InformUserRequest
            {
                Title = "Start using NtM",
                Message = UkhoDisclaimerText
            };
            var userService = new UserInteractionFactory().InformUser;
            userService.Inform(request, null);
            // Only marked as accepted after Inform returns.
            _ukhoAccepted = true;
        }
        
        public NtmMode NtmMode
        {
            get { return _ntmMode; }
            set
            {
                if (_ntmMode != value)
                {
                    _ntmMode = value;
                    RaisePropertyChanged("NtmMode");
                }
            }
        }
        public void SetNtmMode(NtmMode ntmMode)
        {
            // Clearing the detailed list first raises CloseDetailViewEvent before the mode change
            // is announced.
            NtmDetailedList = false;
            NtmMode = ntmMode;
        }
        
        public bool NtmDetailedList
        {
            get { return _ntmDetailedList; }
            set
            {
                if (_ntmDetailedList != value)
                {
                    _ntmDetailedList = value;
                    RaisePropertyChanged("NtmDetailedList");
                    // The close event is raised only when the value changes from true to false.
                    if (!_ntmDetailedList)
                    {
                        RaiseCloseDetailViewEvent();
                    }
                }
            }
        }
        public bool ExpandCorrectionListFilter { get; set; }
               
        public bool ShowOpenCorrections
        {
            get { return _showOpenCorrections; }
            set
            {
                if (_showOpenCorrections != value)
                {
                    _showOpenCorrections = value;
                    RaisePropertyChanged("ShowOpenCorrections");
                }
            }
        }       
        
        public bool PasswordEditMode { get; set; }
        public bool InvalidPassword
        {
            get { return _invalidPassword; }
            set
            {
                if (_invalidPassword != value)
                {
                    _invalidPassword = value;
                    RaisePropertyChanged("InvalidPassword");
                }
            }
        }

        public OutfitContext Context { get; set; }
        
        public List<NtmWeekDataContext> AvailableNtmWeeks
        {
            get { return _availableNtmWeeks; }
            private set
            {
                _availableNtmWeeks = value;
                RaisePropertyChanged("AvailableNtmWeeks");
            }
        }
        
       public ICommand MenuItemEditOutfitCommand
        {
            get
            {
                // A new command is built on each read. Its can-execute check reads Outfit, which
                // is null until Initialize has run.
                return new RelayCommand(_ => EditOutfit(), _ => Outfit.IsCurrentOutfitEditable);
            }
        }
        private void EditOutfit()
        {
            try
            {
                EditOutfit(_mainModel);
            }
            catch (Exception e)
            {
                // Any exception from editing is shown to the user rather than passed to the
                // command caller.
                new UserInteractionFactory().Error.Show(e);
            }
        }
        
        public NtmWeekDataContext SelectedNtmWeek
        {
            get { return _selectedNtmWeek; }
            set
            {
                _selectedNtmWeek = value;
                // The newly selected week's corrections are reset. A null selection skips this
                // step.
                _selectedNtmWeek?.ResetNtmCorrections();

                RaisePropertyChanged("SelectedNtmWeek");
                // Setting the caches to null raises change notifications. Bound views then read
                // the getters again, and those reload the lists for the new week.
                AvailableNtmSections = null;
                AvailableOtherNtm = null;
            }
        }

        public NtmDataContext(IMainModel mainModel)
        {
            _mainModel = mainModel;
            // Single throws unless the settings table has exactly one row.
            NtmSettings = DatabaseConnectionManager.Entities.CpSettings.Single();
        }

        /// <summary>
        /// Write-only, for a list binding. A default KeyValuePair has a null key and is ignored, so
        /// clearing the selection loads nothing.
        /// </summary>
        public KeyValuePair<string, string> SelectedNtmSection { set {
            if (value.Key != null)
            {
                LoadNtmSectionForWeek(value.Key);
            }
        } }
        
        public Dictionary<string, string> AvailableNtmSections
        {
            get
            {
                // Loaded only when the cache is empty and a week is selected. If the factory
                // returns null, it is queried again on the next read.
                if (_availableNtmSections == null && SelectedNtmWeek != null)
                {
                    _availableNtmSections = new NtmFactory().Functions.GetNtmFiles.GetAvailableNtmSections(SelectedNtmWeek.YearWeekObject);
                }

                    
                
                return _availableNtmSections;
            }
            private set
            {
                _availableNtmSections = value;
                RaisePropertyChanged("AvailableNtmSections");
            }
        }
        
        public Dictionary<string, string> AvailableOtherNtm
        {
            get
            {
                if (_availableOtherNtm == null && SelectedNtmWeek != null)
                {
                    _availableOtherNtm = new NtmFactory().Functions.GetNtmProviders.Get(SelectedNtmWeek.YearWeekObject);
                    // HasAvailableOtherNtm depends on this list, so it is re-announced once the
                    // list is filled.
                    RaisePropertyChanged("HasAvailableOtherNtm");
                }

                return _availableOtherNtm;
            }
            private set
            {
                _availableOtherNtm = value;
                RaisePropertyChanged("AvailableOtherNtm");
                RaisePropertyChanged("HasAvailableOtherNtm");
            }
        }
        
        public bool HasAvailableOtherNtm
        {
            get
            {
                // Reading AvailableOtherNtm here can trigger the lazy load for the selected week.
                return AvailableOtherNtm != null && AvailableOtherNtm.Keys.Count > 0;
            }
        }
        
        private void LoadNtmSectionForWeek(string ntmSelected)
        {
            if (SelectedNtmWeek != null)
            {
                LoadNtmPdf(new NtmFactory().Functions.GetNtmFiles.GetNtmSectionWeeklyPdf(ntmSelected, SelectedNtmWeek.YearWeekObject));
            }
        }

        public ICommand OpenNtmOther
        {
            get
            {
                // A new command is built on each read. Its parameter is the provider key passed to
                // LoadNtmOtherForWeek.
                return new RelayCommand(p =>
                {
                    LoadNtmOtherForWeek((string)p);
                });
            }
        }

        private void LoadNtmOtherForWeek(string ntmSelected)
        {
            if (SelectedNtmWeek != null)
            {
                // With no week selected, nothing is loaded.
                LoadNtmPdf(new NtmFactory().Functions.GetNtmFiles.GetNtmOtherWeeklyPdf(ntmSelected, SelectedNtmWeek.YearWeekObject));
            }
        }

        private void LoadNtmPdf(string ntmPdf)
        {
            // Null or empty paths raise no event, so subscribers only receive a resolved PDF path.
            if (!string.IsNullOrEmpty(ntmPdf))
            {
                NtmProviderChanged(this, new NtmProviderChangedEventArgs() { Path = ntmPdf });
            }
        }
        
        public event EventHandler<NtmProviderChangedEventArgs> NtmProviderChanged;

        /// <summary>
        /// Guards Initialize so that a second call returns at once.
        /// </summary>
        private bool _isInitialized { get; set; }
        /// <summary>
        /// Runs once per instance.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 1");
            // Opens the shared connection if it is closed, before the repository queries below use
            // it.
            if (DatabaseConnectionManager.Entities.Database.Connection.State == System.Data.ConnectionState.Closed)
            {
                DatabaseConnectionManager.Entities.Database.Connection.Open();
            }
            new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 2");
            // Creates the OutfitContext that the weeks, commands and Dispose rely on. Its
            // CurrentOutfit changes drive RaiseOutfitChanged.
            Outfit = new OutfitContext(_mainModel);
            new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 3");
            Outfit.PropertyChanged += Outfit_PropertyChanged;
            new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 4");

                // Resets the available weeks in the repository before reading the in-sync list.
                new NtmFactory().Repository.AvailableNtmWeeks.ResetAvailableWeeks();
                new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 5");
                AvailableNtmWeeks = new NtmFactory().Repository.AvailableNtmWeeks.GetListOfInSyncWeeks();
                new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 6");
                // Every week shares this instance's Outfit.
                AvailableNtmWeeks.ForEach(n => n.Outfit = Outfit);
                new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 7");
            
                // Corrections mode is selected only when an outfit already exists; otherwise the
                // mode keeps its current value.
                if (Outfit.CurrentOutfit != null)
                {
                    new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 8");
                    NtmMode = NtmMode.Corrections;
                }
                // Assigns the field directly, so the show and hide events are not raised during
                // startup.
                _tandpOnGlobe = false;
                new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 9");
                // The values read here and below are discarded; these lines run only for whatever
                // the getters do on access.
                _ = Outfit.CurrentOutfit;
                new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize 10");
                _ = Outfit.CurrentOutfitTandPCorrections;
                _isInitialized = true;
                new LoggingFactory().Controller.CpLogger.Log("CP-853 NtmDataContext Initialize end");
        }

        void Outfit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CurrentOutfit changes trigger a reload; other outfit properties are ignored.
            if (e.PropertyName == "CurrentOutfit")
            {
                RaiseOutfitChanged();
            }
        }
        
        public void RaiseOutfitChanged()
        {
            // A wait cursor covers the rebuild and is cleared at the end. The short sleeps give
            // the cursor change time before and after the work.
            Mouse.OverrideCursor = Cursors.Wait;
            Thread.Sleep(50);
            // Each rebuilt week is given the shared Outfit and has its open corrections reset, so
            // counts reflect the new outfit.
            AvailableNtmWeeks = new NtmFactory().Repository.AvailableNtmWeeks.GetListOfInSyncWeeks();
            AvailableNtmWeeks.ForEach(n =>
            {
                n.Outfit = Outfit;
                n.ResetOpenCorrections();
            });
            // Closes any detail view before the list is replaced.
            NtmDetailedList = false;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            RaisePropertyChanged("AvailableNtmWeeks");
            // Clearing the selection also empties the section and other-provider caches, so no
            // lists from the previous outfit remain.
            SelectedNtmWeek = null;
            Mouse.OverrideCursor = null;
            Thread.Sleep(50);
        }

        public OutfitContext Outfit { get; private set; }
        
        public bool OutfitNeedsSync { get; set; }
        public event CloseDetailViewEventHandler CloseDetailViewEvent;
        private void RaiseCloseDetailViewEvent()
        {
            CloseDetailViewEvent?.Invoke();
        }

        public CpSettings NtmSettings { get; set; }
        
        public bool MainModelHasWorkingSetItems { get; set; }
        
        /// <summary>
        /// Returns a new collection on every read, copying the outfit's list as it is at that
        /// moment.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<NtmOutfit> AvailableOutfits
        {
            get
            {
                return new System.Collections.ObjectModel.ObservableCollection<NtmOutfit>(Outfit.AvailableOutfits);
            }
        }
        
        public void SetCorrected(NtmCorrection notice, bool value)
        {
            // After marking the notice, the publication's open corrections are reset so they are
            // recalculated.
            new SetNtmCorrectionAsCorrected().Set(notice, value);
            notice.Publication.ResetOpenCorrections();
            // Finds the week matching the notice's Week and Year. Its counts are reset only if
            // that week is present and has already loaded OutstandingCorrections.
            var weekData = AvailableNtmWeeks.Where(w => w.Week == notice.Week && w.Year == notice.Year).FirstOrDefault();
            if (weekData != null)
            {
                if (weekData.OutstandingCorrections != null)
                {
                    weekData.ResetOpenCorrections();
                }
            }

            // Re-announces the week list so bound totals refresh.
            RaisePropertyChanged(nameof(AvailableNtmWeeks));
        }
        
        public void EditOutfit(IMainModel mainModel)
        {
            // With an outfit present, the detail list is closed and the mode returns to
            // corrections before the dialog opens.
            if (Outfit.CurrentOutfit != null)
            {
                NtmDetailedList = false;
                NtmMode = NtmMode.Corrections;
            }
            var w = new WindowNtmOutfit(mainModel, this);
            // ShowDialog blocks until the outfit window closes, so the resets below run after any
            // edits.
            w.ShowDialog();
            w.Close();
            // Resets publications on the active outfit through the static OutfitActive, then
            // refreshes every week's open corrections.
            OutfitContext.OutfitActive.ResetPublications();
            RaisePropertyChanged("AllOutfits");
            foreach (var weekObject in AvailableNtmWeeks)
            {
                weekObject.ResetOpenCorrections();
            }
            // set week selected to null to reset screen
            SelectedNtmWeek = null;
        }
        
        public void ShowCorrectedUntilWindow()
        {
            // Opens a modal window for the current outfit; a null CurrentOutfit is passed through
            // as is.
            WindowSetChartsAsCorrected window = new WindowSetChartsAsCorrected(this, Outfit.CurrentOutfit);
            window.ShowDialog();
        }

        public void Dispose()
        {
            // Requires Initialize to have run, because Outfit is only assigned there.
            Outfit.PropertyChanged -= Outfit_PropertyChanged;
            _mainModel = null;
        }
    }
}
