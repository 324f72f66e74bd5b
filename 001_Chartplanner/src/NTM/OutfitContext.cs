/*
 * Tracks which NtmOutfit is current, lists the outfits stored in the database together with three
 * built-in ones, and caches data derived from the current outfit's publications. The constructor
 * restores the outfit saved in user settings, falling back to one named "Default" or creating it.
 * Nested ICommand classes add, remove, select and toggle outfits; each writes through
 * DatabaseConnectionManager.Entities and then raises property notifications or
 * OnOutfitPropertyChanged so bound views reload. Changing CurrentOutfit saves its Id to user
 * settings and clears both caches, which their getters rebuild on the next read.
 */
using Chartplanner.DbModel;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.NTM.Repository;
using static Chartplanner.NTM.Repository.GetNumberOfOutstandingCorrections;
using Chartplanner.WpfUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Chartplanner.Windows;
using System.Data.Entity;

namespace Chartplanner.NTM
{
    public class OutfitContext : ObservableBase
    {
        /// <summary>
        /// Picks the starting outfit in three steps: the saved Id is accepted only if that outfit
        /// is active; otherwise the first outfit named "Default" is taken, active or not; if none
        /// exists, an active "Default" is inserted and read back. A reused "Default" that is
        /// inactive is reactivated and saved, so the starting outfit is active on every path.
        /// </summary>
        public OutfitContext(IMainModel mainModel)
        {
            // _outfitPaper is static, so building a context replaces the paper outfit seen by
            // every instance.
            _outfitPaper = new PublicationSelectionOutfit(mainModel);

            AddOutfit = new AddOutfitCommand(this);
            RemoveOutfit = new RemoveOutfitCommand(this);
            SelectOutfit = new SelectOutfitCommand(this);
            SetIsActive = new SetIsActiveOutfitCommand(this);
            ChangeOutfitProperty = new ChangeOutfitPropertyCommand(this);

            long selectedOutfitId = UserSettingsManager.GetSetting(u => u.SelectedNtmOutfit); 
            _currentOutfit = DatabaseConnectionManager.Entities.NtmOutfit.FirstOrDefault(o => o.IsActive && o.Id == selectedOutfitId);
            if (_currentOutfit == null)
            {
                _currentOutfit = DatabaseConnectionManager.Entities.NtmOutfit.FirstOrDefault(o => o.Name == "Default");
            }
            
            if (_currentOutfit == null)
            {
                DatabaseConnectionManager.Entities.NtmOutfit.Add(new NtmOutfit
                {
                    IsActive = true,
                    Name = "Default"
                });
                DatabaseConnectionManager.Entities.SaveChanges();
                _currentOutfit = DatabaseConnectionManager.Entities.NtmOutfit.FirstOrDefault(o => o.Name == "Default");
                // Subscribed here as well because the early return skips the subscription further
                // down; the inserted outfit is already active, so no reactivation is needed.
                _currentOutfit.PropertyChanged += CurrentOutfit_PublicationsChanged;
                return;
            }

            // The subscription lets changes to the current outfit's publications clear the T&P
            // cache.
            _currentOutfit.PropertyChanged += CurrentOutfit_PublicationsChanged;

            if (_currentOutfit.IsActive) return;
            _currentOutfit.IsActive = true;
            DatabaseConnectionManager.Entities.SaveChanges();
        }

        /// <summary>
        /// Built-in outfits that are not stored in the database; IsCurrentOutfitEditable and
        /// AllOutfits recognise them by reference.
        /// </summary>
        private static readonly NtmOutfit _outfitWorld = new WorldOutfit();
        private static NtmOutfit _outfitPaper;
        public static ActiveOutfit OutfitActive = new ActiveOutfit();

        private NtmOutfit _currentOutfit;
        private NtmOutfit _selectedOutfit;

        /// <summary>
        /// Both caches are filled on first read; null means the next read recomputes them.
        /// </summary>
        private List<OutstandingYearWeek> _outstandingYearWeek;
        private List<NtmCorrection> _tandPCorrections;

        public ICommand AddOutfit { get; private set; }

        public ICommand RemoveOutfit { get; private set; }

        public ICommand SelectOutfit { get; private set; }

        public ICommand ChangeOutfitProperty { get; private set; }

        public ICommand SetIsActive { get; private set; }

        public delegate void OnOutfitChangedHandler(object sender);

        public event OnOutfitChangedHandler OnOutfitPropertyChanged;

        /// <summary>
        /// Forwards an event to SetIsActive with the event sender as the command parameter, so the
        /// command acts only if the sender is an NtmOutfit.
        /// </summary>
        private void HandleSetIsActive(object sender, EventArgs e)
        {
            SetIsActive.Execute(sender);
        }


        /// <summary>
        /// Get the current outfit
        /// </summary>
        public NtmOutfit CurrentOutfit
        {
            get => _currentOutfit;
            set 
            {
                // Assigning the outfit that is already current does nothing.
                if (value == _currentOutfit && value != null) return;
                if (value == null) _currentOutfit = AvailableOutfits.FirstOrDefault(p => p.IsActive);
                _currentOutfit.PropertyChanged -= CurrentOutfit_PublicationsChanged;
                // A null value falls back to the first active outfit in the database.
                _currentOutfit = value ?? AvailableOutfits.FirstOrDefault(p => p.IsActive);
                _currentOutfit.PropertyChanged += CurrentOutfit_PublicationsChanged;

                // Saving the Id lets the next constructor run restore this choice, provided the
                // outfit is still active then.
                UserSettingsManager.SaveSetting(u => u.SelectedNtmOutfit = _currentOutfit.Id); 

                // Both caches belong to the previous outfit; clearing them makes the getters
                // recompute for the new one.
                OutstandingYearWeek = null;
                CurrentOutfitTandPCorrections = null;

                RaisePropertyChanged();
                // IsCurrentOutfitEditable depends on which outfit is current, so bindings to it
                // are notified too.
                RaisePropertyChanged(nameof(IsCurrentOutfitEditable));
            }
        }

        /// <summary>
        /// Computed from the Ids of the current outfit's publications; reassigning CurrentOutfit
        /// resets it, but publication changes on the same outfit do not.
        /// </summary>
        public List<OutstandingYearWeek> OutstandingYearWeek
        {
            get
            {
                if (_outstandingYearWeek == null)
                {
                    var currentOutfitPubIds = _currentOutfit.Publication.Select(p => p.Id).ToList();
                    _outstandingYearWeek = new GetNumberOfOutstandingCorrections().GetYearWeekOutstandingPublications(currentOutfitPubIds);
                }
                return _outstandingYearWeek;
            }
            private set => _outstandingYearWeek = value;
        }

        /// <summary>
        /// Preliminary and temporary corrections across all publications of the current outfit,
        /// built on first read and dropped when the outfit or its publication list changes.
        /// </summary>
        public List<NtmCorrection> CurrentOutfitTandPCorrections
        {
            get
            {
                if (_tandPCorrections == null && CurrentOutfit != null)
                {
                    // The enum values are cast to int because the entity's NtmCorrectionType is
                    // compared as an int.
                    var preliminary = (int)NtmCorrectionType.Preliminary;
                    var temporary = (int)NtmCorrectionType.Temporary;

                    var corrections = CurrentOutfit.Publication.SelectMany(o => o.NtmCorrection)
                                         .Where(p => p.NtmCorrectionType == preliminary || p.NtmCorrectionType == temporary).ToList();

                    // A notice attached to several publications yields one entry per combined
                    // Notice and YearWeek key, keeping the first one met. Entries are ordered by
                    // Inforce descending, then YearWeek descending, then Notice ascending; two
                    // entries with equal Inforce and YearWeek are therefore ordered by Notice.
                    _tandPCorrections = corrections.GroupBy(x => x.Notice + x.YearWeek)
                                          .Select(x => x.First())
                                          .OrderByDescending(c => c.Inforce)
                                          .ThenByDescending(c => c.YearWeek)
                                          .ThenBy(c => c.Notice).ToList();
                }

                return _tandPCorrections;
            }
            // Setting null also raises PropertyChanged, so bound lists read the getter again and
            // receive a rebuilt list.
            private set
            {
                _tandPCorrections = value;
                RaisePropertyChanged();
            }
        }

        private void CurrentOutfit_PublicationsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the Publication property clears the cache; other property changes
            // on the outfit leave it intact.
            if(e.PropertyName == nameof(_currentOutfit.Publication))
                CurrentOutfitTandPCorrections = null;
        }

        /// <summary>
        /// Get the current selected outfit (in UI)
        /// </summary>
        public NtmOutfit SelectedOutfit
        {
            get => _selectedOutfit;
            set
            {
                if (value == _selectedOutfit) return;
                _selectedOutfit = value;
                RaisePropertyChanged();
            }
        }
        
        public bool HasOutfit
        {
            get { return _currentOutfit != null; }
        }

        public bool IsCurrentOutfitEditable
        {
            get
            {
                // The three built-in outfits are matched by reference and are never editable; a
                // database outfit also needs a license with an API key.
                return _currentOutfit != null
                    && _currentOutfit != OutfitActive
                    && _currentOutfit != _outfitWorld
                    && _currentOutfit != _outfitPaper
                    && LicenseFactory.Manager.CurrentLicense.HasApiKey;
            } 
        }

        /// <summary>
        /// Each Insert at index 0 pushes the earlier entries down, so the result is paper, world,
        /// active, then the database outfits whose IsActive is set.
        /// </summary>
        public IEnumerable<NtmOutfit> AllOutfits
        {
            get
            {
                var ret = AvailableOutfits.Where(p => p.IsActive).ToList();
                ret.Insert(0, OutfitActive);
                ret.Insert(0, _outfitWorld);
                ret.Insert(0, _outfitPaper);
                return ret;
            }
        }

        /// <summary>
        /// Return all available outfits
        /// </summary>
        public List<NtmOutfit> AvailableOutfits
        {
            get
            {
                // Reads the whole table on every access and gives each outfit the context's
                // SetIsActive and RemoveOutfit commands, so per-outfit UI can invoke them.
                var outfits = DatabaseConnectionManager.Entities.NtmOutfit.ToList();
                outfits.ForEach(o => o.SetOutfitActive = SetIsActive);
                outfits.ForEach(o => o.RemoveOutfit = RemoveOutfit);

                return outfits;
            }
        }

        /// <summary>
        /// Lets callers make views bound to CurrentOutfit refresh without changing it.
        /// </summary>
        public void UpdateOutfit()
        {
            RaisePropertyChanged(nameof(CurrentOutfit));
        }

        public void SaveChanges(NtmOutfit outfit)
        {
            // Attaching and marking the entry Modified makes SaveChanges write the outfit's
            // columns even when the instance is not being tracked.
            DatabaseConnectionManager.Entities.NtmOutfit.Attach(outfit);
            DatabaseConnectionManager.Entities.Entry(outfit).State = EntityState.Modified;
            DatabaseConnectionManager.Entities.SaveChanges();
        }

        protected virtual void RaiseOnOutfitChangedEvent()
        {
            OnOutfitPropertyChanged?.Invoke(this);
        }

        /// <summary>
        /// Command to add new outfit
        /// </summary>
        private class AddOutfitCommand : ICommand
        {
            private readonly OutfitContext _context;

            public event EventHandler CanExecuteChanged;

            public AddOutfitCommand(OutfitContext context)
            {
                _context = context;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Shows a modal dialog; only when it is confirmed is a new active outfit with the
            /// entered name saved. The current outfit stays as it is; only the outfit lists and
            /// OnOutfitPropertyChanged listeners are notified.
            /// </summary>
            public void Execute(object parameter)
            {
                var wnd = new WindowAddNtmOutfit();
                wnd.ShowDialog();

                if (wnd.IsOk)
                {
                    var newOutfit = new NtmOutfit()
                    {
                        Name = wnd.OutfitName.Text,
                        IsActive = true
                    };

                    DatabaseConnectionManager.Entities.NtmOutfit.Add(newOutfit);
                    DatabaseConnectionManager.Entities.SaveChanges();

                    _context.RaisePropertyChanged(nameof(OutfitContext.AvailableOutfits));
                    _context.RaisePropertyChanged(nameof(OutfitContext.AllOutfits));
                    _context.RaiseOnOutfitChangedEvent();
                }
            }
        }

        private class ChangeOutfitPropertyCommand : ICommand
        {
            private readonly OutfitContext _context;

            public event EventHandler CanExecuteChanged;

            public ChangeOutfitPropertyCommand(OutfitContext context)
            {
                _context = context;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // Only relays the change to OnOutfitPropertyChanged subscribers; nothing is saved
                // here.
                _context.RaiseOnOutfitChangedEvent();
            }
        }


        /// <summary>
        /// Set IsActive
        /// </summary>
        private class SetIsActiveOutfitCommand : ICommand
        {
            private readonly OutfitContext _context;

            public event EventHandler CanExecuteChanged;

            public SetIsActiveOutfitCommand(OutfitContext context)
            {
                _context = context;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // Parameters that are not outfits are ignored.
                if (!(parameter is NtmOutfit outfitActiveSet)) return;

                if (outfitActiveSet.IsActive)
                {
                    // Deactivation is refused while at most one outfit is active: with two active
                    // outfits the count is 2 and the toggle goes ahead, with one it stops here.
                    // Activating an inactive outfit is not blocked.
                    if (_context.AvailableOutfits.Count(p => p.IsActive) <= 1)
                    {
                        var informUser = new UserInteractionFactory().InformUser;
                        var request = new InformUserRequest
                        {
                            Title = "Cannot deactivate outfit",
                            Message = "You cannot deactivate your last active outfit."
                        };
                        informUser.Inform(request);

                        _context.RaisePropertyChanged(nameof(NtmOutfit.IsActive));
                        return;
                    }
                }

                // The flag is flipped in memory and then saved through the shared entities
                // context.
                outfitActiveSet.IsActive = !outfitActiveSet.IsActive;
                DatabaseConnectionManager.Entities.SaveChanges();

                _context.RaiseOnOutfitChangedEvent();
                _context.RaisePropertyChanged(nameof(NtmOutfit.IsActive));
            }
        }

        /// <summary>
        /// Command for removing an outfit
        /// </summary>
        private class RemoveOutfitCommand : ICommand
        {
            private readonly OutfitContext _context;

            public RemoveOutfitCommand(OutfitContext context)
            {
                _context = context;
                // Raises CanExecuteChanged whenever SelectedOutfit changes, so bound controls
                // query the command again.
                _context.PropertyChanged += (sender, args) =>
                {
                    if(CanExecuteChanged != null && args.PropertyName == nameof(OutfitContext.SelectedOutfit))
                        CanExecuteChanged(this, null);
                };
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                if (!(parameter is NtmOutfit selectedOutfit)) return;

                if (selectedOutfit.IsActive)
                {
                    // Same last-active-outfit guard as deactivation; an inactive outfit passes
                    // straight to the confirmation.
                    if (_context.AvailableOutfits.Count(p => p.IsActive) <= 1)
                    {
                        var informUser = new UserInteractionFactory().InformUser;
                        var request = new InformUserRequest
                        {
                            Title = "Cannot delete outfit",
                            Message = "You cannot delete your last active outfit."
                        };
                        informUser.Inform(request);
                        return;
                    }
                }

                // The question shows the outfit's name and publication count; any answer other
                // than Yes cancels the removal.
                var choice = new UserInteractionFactory().AskUser.Question("Are you sure?",
                    $"Are you sure you want to delete this outfit named '{selectedOutfit.Name}'?" +
                    $"{Environment.NewLine}It contains {selectedOutfit.Publication.Count} publications");

                if (choice != DialogResultEnum.Yes) return;

                DatabaseConnectionManager.Entities.Entry(selectedOutfit);
                DatabaseConnectionManager.Entities.NtmOutfit.Remove(selectedOutfit);
                DatabaseConnectionManager.Entities.SaveChanges();

                // The current outfit is replaced by the first remaining active one even when
                // another outfit was removed, which also clears the caches and updates the saved
                // setting.
                _context.CurrentOutfit = _context.AvailableOutfits.FirstOrDefault(p => p.IsActive);
                _context.RaiseOnOutfitChangedEvent();
                _context.RaisePropertyChanged(nameof(OutfitContext.AvailableOutfits));
                _context.RaisePropertyChanged(nameof(OutfitContext.AllOutfits));
            }
        }

        /// <summary>
        /// Command to select new outfit
        /// </summary>
        private class SelectOutfitCommand : ICommand
        {
            private readonly OutfitContext _context;

            public SelectOutfitCommand(OutfitContext context)
            {
                _context = context;
            }

            public event EventHandler CanExecuteChanged;


            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // Other parameter types are ignored.
                if (parameter is NtmOutfit outfit)
                {
                    _context.CurrentOutfit = outfit;
                }
            }
        }
    }
}
