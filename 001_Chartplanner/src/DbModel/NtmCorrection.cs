using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Chartplanner.WpfUtils;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// One Notice to Mariners correction of a publication, e.g. notice "1234" of week 5 of 2021.
    /// </summary>
    public class NtmCorrection : ObservableBase
    {
        public NtmCorrection()
        {
            NtmCorrectionGraphic = new HashSet<NtmCorrectionGraphic>();
        }

        public long Id { get; set; }

        public string Notice { get; set; }

        public int Week { get; set; }

        public int Year { get; set; }

        public bool Corrected { get; set; }

        public bool Inforce { get; set; }

        public int? CancelledWeek { get; set; }

        public int? CancelledYear { get; set; }

        /// <summary>
        /// The NTM.NtmCorrectionType value.
        /// </summary>
        public int NtmCorrectionType { get; set; }

        public long PublicationId { get; set; }

        public virtual Publication Publication { get; set; }

        public virtual ICollection<NtmCorrectionGraphic> NtmCorrectionGraphic { get; set; }

        #region logic

        /// <summary>
        /// Year*100+week, e.g. 202105 for week 5 of 2021.
        /// </summary>
        [NotMapped]
        public int YearWeek => Year * 100 + Week;

        /// <summary>
        /// Publication, notice, year and week joined by "~", as the catalog update matches notices.
        /// </summary>
        [NotMapped]
        public string HashKey => Publication?.PublicationName + "~" + Notice + "~" + Year + "~" + Week;

        /// <summary>
        /// The notice number without its (T) or (P) mark, right-aligned so "9" sorts below "12".
        /// </summary>
        [NotMapped]
        public string NoticeSortValue => (Notice ?? string.Empty).Replace("(T)", "").Replace("(P)", "").PadLeft(5, '0');

        /// <summary>
        /// The notice as a cumulative list names it, e.g. "1234/21".
        /// </summary>
        [NotMapped]
        public string NoticeCorrectionListString => $"{Notice}/{Year % 100:00}";

        /// <summary>
        /// e.g. "05/2021", so that weeks sort as text.
        /// </summary>
        [NotMapped]
        public string WeekYearText => $"{Week:00}/{Year}";

        [NotMapped]
        public string CancelledWeekYear => CancelledYear.HasValue ? $"{CancelledWeek:00}/{CancelledYear}" : string.Empty;

        /// <summary>
        /// Sets Corrected for the view without saving; the caller stores it.
        /// </summary>
        [NotMapped]
        public bool CorrectedProxy
        {
            get => Corrected;
            set
            {
                Corrected = value;
                RaisePropertyChanged(nameof(Corrected));
                RaisePropertyChanged();
            }
        }

        #endregion
    }
}
