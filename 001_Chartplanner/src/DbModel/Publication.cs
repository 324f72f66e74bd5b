/*
 * Models a publication row with its corrections, parts, replacements and outfits, and adds
 * unmapped properties for display. The replacement text, the sort key and the open correction
 * count are each cached in a private field on first read, and ResetOpenCorrections clears the
 * count. The notice filter flags feed NtmCorrectionProxy, and each flag setter also raises a
 * change for that proxy so its listeners read the filtered list again. The Has...Files properties
 * scan the graphics of every loaded correction on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.RegularExpressions;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.WpfUtils;
using Newtonsoft.Json;

namespace Chartplanner.DbModel
{
    public class Publication : ObservableBase
    {
        /// <summary>
        /// A C# member cannot share its class's name, so the column named Publication is mapped to
        /// PublicationName.
        /// </summary>
        [Column("Publication")]
        public string PublicationName { get; set; }

        public string Type { get; set; }

        public string Edition { get; set; }

        public string Description { get; set; }

        public string ScaleOrUsageBand { get; set; }

        public string Layer { get; set; }

        public byte[] Coverage { get; set; }

        public long Id { get; set; }

        public bool Cancelled { get; set; }

        public virtual ICollection<NtmCorrection> NtmCorrection { get; set; }

        public virtual ICollection<Part> Part { get; set; }

        public virtual ICollection<PublicationReplacedBy> PublicationReplacedBy { get; set; }

        public virtual ICollection<NtmOutfit> NtmOutfit { get; set; }

        #region logic

        /// <summary>
        /// Each navigation collection starts as an empty HashSet, so a new object can be enumerated
        /// or added to without null checks.
        /// </summary>
        public Publication()
        {
            NtmCorrection = new HashSet<NtmCorrection>();

            Part = new HashSet<Part>();
            PublicationReplacedBy = new HashSet<PublicationReplacedBy>();
            NtmOutfit = new HashSet<NtmOutfit>();
        }

        
        /// <summary>
        /// Joins name and type with a tilde, e.g. name A1 and type Paper give A1~Paper, so two
        /// publications with equal name and type get the same key.
        /// </summary>
        [NotMapped]
        public string HashKey
        {
            get { return PublicationName + "~" + Type; }
        }

        private string _replaceByString;
        [NotMapped]
        public string ReplacedByString
        {
            get
            {
                // The list is built only while the field is null; with no replacements it stays
                // null, so the getter loops again on each read and returns null.
                if (_replaceByString == null)
                {
                    foreach (var p in PublicationReplacedBy)
                    {
                        // Appends with a comma once text exists: replacements B then C give B,
                        // then B, C. A null first entry becomes an empty string, and the next
                        // entry then starts the list without a leading comma.
                        _replaceByString = !string.IsNullOrEmpty(_replaceByString)
                            ? _replaceByString + ", " + p.ReplacementPublication
                            : p.ReplacementPublication ?? "";
                    }
                }
                return _replaceByString;
            }
        }

        private string _sortValue;
        [NotMapped]
        public string SortValue
        {
            get
            {
                // The key is cached once it is non-empty. The pattern removes a parenthesised
                // single character such as (A).
                if (string.IsNullOrEmpty(_sortValue))
                {
                    // Names containing NP keep their letters and are padded to five characters,
                    // e.g. NP5(B) becomes two spaces then NP5.
                    if (PublicationName.Contains("NP"))
                    {
                        _sortValue = Regex.Replace(PublicationName, "([(].[)])", string.Empty).PadLeft(5);
                        return _sortValue;
                    }
                    var nameWithoutTags = Regex.Replace(PublicationName, "([(].[)])", string.Empty);
                    // AUS, JP and NZ names are zero-padded to twelve characters and given a
                    // leading 1, 2 or 3. For example, AUS123 becomes 000000AUS123 and then
                    // 1000000AUS123, which is 1000000123 once letters are removed.
                    if (nameWithoutTags.StartsWith("AUS"))
                    {
                        nameWithoutTags = "1" + nameWithoutTags.PadLeft(12, '0');
                    }else if (nameWithoutTags.StartsWith("JP"))
                    {
                        nameWithoutTags = "2" + nameWithoutTags.PadLeft(12, '0');
                    }else if (nameWithoutTags.StartsWith("NZ"))
                    {
                        nameWithoutTags = "3" + nameWithoutTags.PadLeft(12, '0');
                    }

                    // Only ASCII letters are removed; digits and any other characters stay.
                    var nameWithoutLetters = Regex.Replace(nameWithoutTags, "[a-z]|[A-Z]", string.Empty);

                    // Padding with spaces to ten characters makes string order follow number
                    // length: 1234 becomes six spaces then 1234 and sorts before 12345.
                    _sortValue = nameWithoutLetters.PadLeft(10);
                }
                return _sortValue;
            }
        }

        /// <summary>
        /// Master switch for NtmCorrectionProxy; while false the proxy returns every correction.
        /// </summary>
        private bool _setNoticeFilter;

        [NotMapped]
        public bool SetNoticeFilter
        {
            get { return _setNoticeFilter; }
            set
            {
                _setNoticeFilter = value;
                RaisePropertyChanged("SetNoticeFilter");
                RaisePropertyChanged("NtmCorrectionProxy");
            }
        }

        /// <summary>
        /// Starts true, so once SetNoticeFilter is turned on the proxy shows only chart update
        /// corrections by default.
        /// </summary>
        private bool _filterRegularNotices = true;
        [NotMapped]
        public bool FilterRegularNotices
        {
            get
            {
                return _filterRegularNotices;
            }
            set
            {
                _filterRegularNotices = value;
                RaisePropertyChanged("FilterRegularNotices");
                RaisePropertyChanged("NtmCorrectionProxy");
            }
        }

        private bool _filterAllAvailableNotices;
        [NotMapped]
        public bool FilterAllAvailableNotices
        {
            get
            {
                return _filterAllAvailableNotices;
            }
            set
            {
                _filterAllAvailableNotices = value;
                RaisePropertyChanged("FilterAllAvailableNotices");
                RaisePropertyChanged("NtmCorrectionProxy");
            }
        }

        private bool _filterTandPNotices;
        [NotMapped]
        public bool FilterTandPNotices
        {
            get
            {
                return _filterTandPNotices;
            }
            set
            {
                _filterTandPNotices = value;
                RaisePropertyChanged("FilterTandPNotices");
                RaisePropertyChanged("NtmCorrectionProxy");
            }
        }

        [NotMapped]
        public ICollection<NtmCorrection> NtmCorrectionProxy
        {
            get
            {
                ICollection<NtmCorrection> notice;
 
                // With the switch on, FilterRegularNotices true selects chart updates. With it
                // false, FilterTandPNotices true selects in-force preliminary or temporary
                // corrections, and false selects all corrections. Every branch sorts by YearWeek,
                // newest first, and builds a new list on each read.
                if (SetNoticeFilter == true)
                {
                    if (FilterRegularNotices == false)
                    {
                        notice = FilterTandPNotices
                            ? NtmCorrection.Where(p => p.NtmCorrectionType == (int)NTM.NtmCorrectionType.Preliminary || p.NtmCorrectionType == (int)NTM.NtmCorrectionType.Temporary).Where(p => p.Inforce == true).OrderByDescending(p => p.YearWeek).ToList()
                            : NtmCorrection.OrderByDescending(p => p.YearWeek).ToList();
                    }
                    else
                    {
                        notice = NtmCorrection.Where(p => p.NtmCorrectionType == (int)NTM.NtmCorrectionType.ChartUpdate).OrderByDescending(p => p.YearWeek).ToList();
                    }
                }
                else
                {
                    notice = NtmCorrection.OrderByDescending(p => p.YearWeek).ToList();
                }
                return notice;
            }
        }
        private int? _openCorrections;
        [NotMapped]
        public int OpenCorrections
        {
            get
            {
                // NP names return zero without filling the cache. Other names run a parameterised
                // count of corrections that are in force, of types 1, 2 or 3, and not corrected,
                // for this Id.
                if (_openCorrections == null)
                {
                    if (PublicationName.StartsWith("NP"))
                    {
                        return 0;
                    }
                    var id = new System.Data.SQLite.SQLiteParameter("id", Id);
                    _openCorrections = DatabaseConnectionManager.Entities.Database.SqlQuery<int>(@"select count(*)
from ntmcorrection c
where c.publicationId = @id  and c.inforce = 1 and (c.ntmcorrectiontype in (1, 2, 3)) and corrected = 0", id).First();
                }
                return (int)_openCorrections;
            }
        }

        public void ResetOpenCorrections()
        {
            // Clearing the cache makes the next read of OpenCorrections run the query again.
            _openCorrections = null;
            RaisePropertyChanged("OpenCorrections");
        }

        [NotMapped]
        public bool HasTracingFiles
        {
            get
            {
                // Type is lower-cased before comparing. Tracing needs an exact match, while the
                // block, note and depth-table checks below match any Type containing that text.
                return NtmCorrection.Any(p => p.NtmCorrectionGraphic.Any(q => q.Type.ToLower() == "tracing"));
            }
        }

        [NotMapped]
        public bool HasBlockFiles
        {
            get
            {
                return NtmCorrection.Any(p => p.NtmCorrectionGraphic.Any(q => q.Type.ToLower().Contains("block")));
            }
        }

        [NotMapped]
        public bool HasNoteFiles
        {
            get
            {
                return NtmCorrection.Any(p => p.NtmCorrectionGraphic.Any(q => q.Type.ToLower().Contains("note")));
            }
        }

        [NotMapped]
        public bool HasDepthTableFiles
        {
            get
            {
                return NtmCorrection.Any(p => p.NtmCorrectionGraphic.Any(q => q.Type.ToLower().Contains("depth-table")));
            }
        }
        #endregion
    }
}
