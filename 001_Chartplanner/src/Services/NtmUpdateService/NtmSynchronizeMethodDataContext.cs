/*
 * View model for choosing how to synchronize the NtM outfit. The file, email and online commands
 * all go through SelectedUpdateMethodIs. That method raises SynchronizeMethodSelected with the
 * matching CommunicationOption, and the listening window closes with a positive result. The data
 * context itself keeps no record of the choice, so a caller that needs it must subscribe to the
 * event.
 */
using System;
using System.Windows.Input;
using Chartplanner.Manager;
using Chartplanner.WpfUtils;

namespace Chartplanner.Services.NtmUpdateService
{
    public class NtmSynchronizeMethodDataContext : ObservableBase
    {
        public event EventHandler<NtmSynchronizeMethodSelectedEventArgs> SynchronizeMethodSelected;
        public class NtmSynchronizeMethodSelectedEventArgs
        {
            public CommunicationOption SelectedUpdateMethod { get; set; }
        }

        public ICommand OpenUpdateFileCommand
        {
            get
            {
                return new RelayCommand(_ => SelectedUpdateMethodIs(CommunicationOption.File));
            }
        }

        public ICommand EmailRequestCommand
        {
            get
            {
                return new RelayCommand(_ => SelectedUpdateMethodIs(CommunicationOption.Email));
            }
        }

        public ICommand UpdateOnlineCommand
        {
            get
            {
                return new RelayCommand(_ => SelectedUpdateMethodIs(CommunicationOption.Online));
            }
        }

        /// <summary>
        /// Nothing happens when there are no subscribers.
        /// </summary>
        private void SelectedUpdateMethodIs(CommunicationOption updateMethod)
        {
            SynchronizeMethodSelected?.Invoke(this, new NtmSynchronizeMethodSelectedEventArgs() { SelectedUpdateMethod = updateMethod });
        }
    }
}
