/*
 * Supplies fixed sample values for views at design time, so bindings show content without loading
 * real data. It provides static settings, an empty outfit collection, flags set to true, a mode
 * fixed at TandP and a single week entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Chartplanner.DbModel;

namespace Chartplanner.NTM
{
    public class NtmDataContextDesignTime : INotifyPropertyChanged
    {
        public static CpSettings NtmSettings = new CpSettings();

        public static ObservableCollection<NtmOutfit> NtmOutfit = new ObservableCollection<NtmOutfit>(
            new List<NtmOutfit>());
        public static bool PasswordEditMode => true;
        public static bool InvalidPassword => true;

        /// <summary>
        /// The getter always returns TandP and the setter discards what it is given, so two-way
        /// bindings can attach without changing anything.
        /// </summary>
        public static NtmMode NtmMode
        {
            get { return NtmMode.TandP; }
            set { }
        }

        /// <summary>
        /// Each read builds a new one-item list holding week 52 of 2011.
        /// </summary>
        public List<NtmWeekDataContext> NtmWeeks
        {
            get
            {
                return new List<NtmWeekDataContext>
                {
                    new NtmWeekDataContext
                    {
                        Week = 52,
                        Year = 2011
                    }
                };
            }
        }

        public static bool NtmDetailedList { get { return true; } }

        public bool HasOutfit => false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised only when a handler is attached, which avoids a null invocation.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
