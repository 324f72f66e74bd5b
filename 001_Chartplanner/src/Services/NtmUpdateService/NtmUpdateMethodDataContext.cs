/*
 * View model for choosing how to get NtM updates: open an update file, request one by email, or
 * fetch it online. Each command goes through SelectedUpdateMethodIs, which raises
 * UpdateMethodSelected with the matching NtmCommunicationOption. UpdatedUntil builds a status line
 * from the last NtM year-week available on disk.
 */
using System;
using System.Windows.Input;
using Chartplanner.Manager;
using Chartplanner.NTM;
using Chartplanner.WpfUtils;

namespace Chartplanner.Services.NtmUpdateService
{
    public class NtmUpdateMethodDataContext : ObservableBase
    {
        public NtmUpdateMethodDataContext()
        {
            CanCancel = true;
        }
        public class NtmUpdateMethodSelectedEventArgs
        {
            public NtmCommunicationOption SelectedUpdateMethod { get; set; }
        }

        public ICommand OpenUpdateFileCommand
        {
            get
            {
                return new RelayCommand(_ => SelectedUpdateMethodIs(NtmCommunicationOption.OpenNtmUpdateFile));
            }
        }

        public ICommand EmailRequestCommand
        {
            get
            {
                return new RelayCommand(_ => SelectedUpdateMethodIs(NtmCommunicationOption.Email));
            }
        }

        public ICommand UpdateOnlineCommand
        {
            get
            {
                return new RelayCommand(_ => SelectedUpdateMethodIs(NtmCommunicationOption.Online));
            }
        }

        private void SelectedUpdateMethodIs(NtmCommunicationOption updateMethod)
        {
            // Without subscribers the invoke is skipped and the command has no effect.
            UpdateMethodSelected?.Invoke(this, new NtmUpdateMethodSelectedEventArgs() { SelectedUpdateMethod = updateMethod });
        }

        public event EventHandler<NtmUpdateMethodSelectedEventArgs> UpdateMethodSelected;

        public string UpdatedUntil
        {
            get
            {
                // The disk is queried again on every read of this property.
                var yearWeek = new NtmFactory().Repository.AvailableNtmWeeks.GetLastAvailableNtmYearWeekFromDiskInSync();
                // Splits the number by integer division. For 202305, year = 202305 / 100 = 2023
                // and week = 202305 − 202300 = 5, giving "week 5 of 2023".
                var year = (yearWeek) / 100;
                var week = (yearWeek) - (year * 100);
                return $@"Notice To Mariners(NtM) is updated till week {week} of {year}";
            }
        }

        public bool CanCancel { get; set; }
    }
}
