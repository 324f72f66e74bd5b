/*
 * View model for the Notice to Mariners week picker. The constructor starts the selection one week
 * after the last NtM week on disk. Changing the year rebuilds the list of valid weeks and pulls an
 * invalid week back to 52. The file and email commands each raise UpdateMethodSelected with the
 * current week, year and their own channel, and the window listening to that event closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Chartplanner.Manager;
using Chartplanner.NTM;
using Chartplanner.WpfUtils;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Services.NtmUpdateService
{
    public class AskForNtmWeekNumberDataContext : ObservableBase
    {
        /// <summary>
        /// Filled once per instance by a property initializer, before the constructor body runs.
        /// </summary>
        public List<int> PossibleYears { get; } = GetPossibleYears();

        public AskForNtmWeekNumberDataContext()
        {
            // The year is assigned before the week. The UpdateYear setter rebuilds the week list
            // while UpdateWeek is still 0, which is not in 1..n, so the week is set to 52 and then
            // overwritten on the next line.
            var initalYearWeek = new YearWeek(new NtmFactory().Repository.AvailableNtmWeeks.GetLastAvailableNtmYearWeekFromDiskInSync()).Add(1);
            UpdateYear = initalYearWeek.Year;
            UpdateWeek = initalYearWeek.Week;
            // Runs the check again against the final year, so a week carried over that the year
            // lacks is reset to 52.
            UpdatePossibleWeeks();
            CanCancel = true;
        }

        private static List<int> GetPossibleYears()
        {
            var possibleYears = new List<int>();
            const int firstNtmYear = 2015;
            // Runs from 2015 up to and including the current calendar year. During 2024, for
            // example, the list holds the ten years 2015..2024.
            for (var year = firstNtmYear; year <= DateTime.Now.Year; year++)
            {
                possibleYears.Add(year);
            }

            return possibleYears;
        }

        private void UpdatePossibleWeeks()
        {
            // The week list is 1 through the year's maximum week number, for example 1..52 or
            // 1..53.
            PossibleWeeks = Enumerable.Range(1, YearWeek.GetMaxWeekNumberOfYear(UpdateYear)).ToList();
            // A week the new year lacks falls back to 52. Moving from week 53 of one year to a
            // year whose maximum is 52 gives 52.
            UpdateWeek = PossibleWeeks.Contains(UpdateWeek)
                ? UpdateWeek
                : 52;
        }

        private List<int> _possibleWeeks;
        public List<int> PossibleWeeks
        {
            get { return _possibleWeeks; }
            set
            {
                _possibleWeeks = value;
                RaisePropertyChanged(nameof(PossibleWeeks));
            }
        }

        private int _updateYear;
        public int UpdateYear
        {
            get { return _updateYear; }
            set
            {
                _updateYear = value;
                RaisePropertyChanged(nameof(UpdateYear));
                // Raises the change notice first, then recomputes the weeks. This can in turn
                // change UpdateWeek and raise its own notice.
                UpdatePossibleWeeks();
            }
        }

        private int _updateWeek;
        public int UpdateWeek
        {
            get { return _updateWeek; }
            set
            {
                _updateWeek = value;
                RaisePropertyChanged(nameof(UpdateWeek));
            }
        }

        public ICommand OpenUpdateFileCommand
        {
            get
            {
                // A new RelayCommand is built on every get and given no can-execute check.
                return new RelayCommand(_ =>
                {
                    // The event arguments copy UpdateWeek and UpdateYear as they are at the moment
                    // the command runs.
                    UpdateMethodSelected?.Invoke(this, new WeekNumberSelectedEventArgs
                    {
                        UpdateWeek = UpdateWeek,
                        UpdateYear = UpdateYear,
                        CommunicationOption = CommunicationOption.File
                    });
                });
            }
        }

        public class WeekNumberSelectedEventArgs : EventArgs
        {
            public int UpdateYear { get; set; }
            public int UpdateWeek { get; set; }
            public CommunicationOption CommunicationOption { get; set; }
        }

        public ICommand EmailRequestCommand
        {
            get
            {
                return new RelayCommand(_ =>
                {
                    UpdateMethodSelected?.Invoke(this, new WeekNumberSelectedEventArgs
                    {
                        UpdateWeek = UpdateWeek,
                        UpdateYear = UpdateYear,
                        CommunicationOption = CommunicationOption.Email
                    });
                });
            }
        }

        /// <summary>
        /// With no subscriber, the commands do nothing because of the null-conditional invoke.
        /// </summary>
        public event EventHandler<WeekNumberSelectedEventArgs> UpdateMethodSelected;

        public bool CanCancel { get; set; }
    }
}
