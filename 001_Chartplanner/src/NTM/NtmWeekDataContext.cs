/*
 * Bindable view model for one year and week of notices for the selected outfit. NtmCorrections
 * queries the repository on every read, applies the notice-filter flags and sorts by publication
 * sort value, then by notice. Each filter setter raises a change for NtmCorrections so bound views
 * read it again. The lists of graphic files by type are built from that result and cached until
 * ResetNtmCorrections clears them, and OutstandingCorrections caches a count until
 * ResetOpenCorrections. Outfit must be set before any of these getters is read.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Chartplanner.DbModel;
using Chartplanner.NTM.Repository;
using Chartplanner.Storage.Locations;
using Chartplanner.WpfUtils;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.NTM
{
    public class NtmWeekDataContext : ObservableBase
    {
        /// <summary>
        /// Cached graphic lists; null means the list is built again on the next read.
        /// </summary>
        private IEnumerable<NtmCorrectionGraphic> _blockFiles;
        private IEnumerable<NtmCorrectionGraphic> _depthTableFiles;
        private bool _filterAllAvailableNotices;
        /// <summary>
        /// Starts true, so turning on SetNoticeFilter first shows only chart updates, new editions,
        /// new publications and withdrawals.
        /// </summary>
        private bool _filterRegularNotices = true;
        private bool _filterTandPNotices;
        private IEnumerable<NtmCorrectionGraphic> _noteFiles;
        private IEnumerable<NtmCorrection> _ntmCorrections;
        private readonly Dictionary<string, string> _ntmSections;
        /// <summary>
        /// Null means the count has not been worked out since the last reset.
        /// </summary>
        private int? _outstandingCorrections;
        private bool _setNoticeFilter;
        private IEnumerable<NtmCorrectionGraphic> _tracingFiles;

        public YearWeek YearWeekObject => new YearWeek(YearWeek);

        public OutfitContext Outfit { get; set; }

        /// <summary>
        /// Master switch: while it is false, the other filter flags have no effect on
        /// NtmCorrections.
        /// </summary>
        public bool SetNoticeFilter
        {
            get { return _setNoticeFilter; }
            set
            {
                _setNoticeFilter = value;
                RaisePropertyChanged(nameof(SetNoticeFilter));
                RaisePropertyChanged(nameof(NtmCorrections));
            }
        }

        public bool FilterRegularNotices
        {
            get { return _filterRegularNotices; }
            set
            {
                _filterRegularNotices = value;
                RaisePropertyChanged(nameof(FilterRegularNotices));
                RaisePropertyChanged(nameof(NtmCorrections));
            }
        }

        public bool FilterAllAvailableNotices
        {
            get { return _filterAllAvailableNotices; }
            set
            {
                _filterAllAvailableNotices = value;
                RaisePropertyChanged(nameof(FilterAllAvailableNotices));
                RaisePropertyChanged(nameof(NtmCorrections));
            }
        }

        public bool FilterTandPNotices
        {
            get { return _filterTandPNotices; }
            set
            {
                _filterTandPNotices = value;
                RaisePropertyChanged(nameof(FilterTandPNotices));
                RaisePropertyChanged(nameof(NtmCorrections));
            }
        }

        public int Year { get; set; }
        public int Week { get; set; }
        /// <summary>
        /// Year 2016 and week 5 give 201605, which WeeklyFile uses as a folder name.
        /// </summary>
        public int YearWeek => Year * 100 + Week;

        // In case of week 5 the text will be 05/2016 to get correct sorting
        public string WeekYearText
            => $"{((Week < 10) ? "0" + Week : Week.ToString(CultureInfo.InvariantCulture))}/{Year}";

        public IEnumerable<NtmCorrection> NtmCorrections
        {
            get
            {
                // A wait cursor shows while the query runs on the calling thread; setting the
                // override back to null restores the normal cursor.
                Mouse.OverrideCursor = Cursors.Wait;
                // The query runs on every read, so a value stored through the setter is replaced
                // here.
                _ntmCorrections = new GetNtmOutfitWeeklyCorrections().Get(Outfit.CurrentOutfit, Week, Year);
                Mouse.OverrideCursor = null;

                // With the filter on and Regular on, only the four regular types are kept; with
                // Regular off and TandP on, only temporary or preliminary notices still in force
                // are kept; with both off, every correction is returned, as it is with the filter
                // off.
                if (SetNoticeFilter)
                {
                    if (!FilterRegularNotices)
                    {
                        if (FilterTandPNotices)
                        {
                            return
                                _ntmCorrections.Where(
                                    p =>
                                        (p.NtmCorrectionType == (int)NtmCorrectionType.Temporary || p.NtmCorrectionType == (int)NtmCorrectionType.Preliminary) &&
                                        (p.Inforce))
                                    .OrderBy(p => p.Publication.SortValue)
                                    .ThenBy(p => p.Notice)
                                    .ToList();
                        }
                        // FilterAllAvailableNotices is not read in this getter; this branch
                        // returns all corrections, sorted.
                        return
                            _ntmCorrections.OrderBy(p => p.Publication.SortValue)
                                .ThenBy(p => p.Notice)
                                .ToList();
                    }
                    else
                    {
                        return
                            _ntmCorrections.Where(
                                p =>
                                    p.NtmCorrectionType == (int)NtmCorrectionType.ChartUpdate || p.NtmCorrectionType == (int)NtmCorrectionType.NewEdition || p.NtmCorrectionType == (int)NtmCorrectionType.NewPublication ||
                                    p.NtmCorrectionType == (int)NtmCorrectionType.Withdrawn)
                                .OrderBy(p => p.Publication.SortValue)
                                .ThenBy(p => p.Notice)
                                .ToList();
                    }
                }
                else
                {
                    return
                        _ntmCorrections.OrderBy(p => p.Publication.SortValue).ThenBy(p => p.Notice).ToList();
                }
            }
            set { _ntmCorrections = value; }
        }

        public IEnumerable<NtmCorrectionGraphic> TracingFiles
        {
            get
            {
                // Built from the filtered list as it is at the first read, so later filter changes
                // reach it only after ResetNtmCorrections.
                if (_tracingFiles == null)
                {
                    // SelectMany is deferred, but NtmCorrections has already produced a list with
                    // ToList, so this sequence walks that fixed list's graphics.
                    _tracingFiles =
                        NtmCorrections.SelectMany(
                            p => p.NtmCorrectionGraphic.Where(q => q.GraphicType == GraphicType.Tracing));
                }
                return _tracingFiles;
            }
        }

        /// <summary>
        /// Enumerates the cached sequence; false when no correction carries a tracing graphic.
        /// </summary>
        public bool HasTracingFiles => TracingFiles.Any();

        /// <summary>
        /// Same caching as TracingFiles, written with ?? and an assignment.
        /// </summary>
        public IEnumerable<NtmCorrectionGraphic> BlockFiles
            =>
                _blockFiles ??
                (_blockFiles =
                    NtmCorrections.SelectMany(
                        p => p.NtmCorrectionGraphic.Where(q => q.GraphicType == GraphicType.Block)));

        public bool HasBlockFiles => BlockFiles.Any();

        public IEnumerable<NtmCorrectionGraphic> NoteFiles
            =>
                _noteFiles ??
                (_noteFiles =
                    NtmCorrections.SelectMany(
                        p => p.NtmCorrectionGraphic.Where(q => q.GraphicType == GraphicType.Note)));

        public bool HasNoteFiles => NoteFiles.Any();

        public IEnumerable<NtmCorrectionGraphic> DepthTableFiles
            =>
                _depthTableFiles ??
                (_depthTableFiles =
                    NtmCorrections.SelectMany(
                        p => p.NtmCorrectionGraphic.Where(q => q.GraphicType == GraphicType.DepthTable)));

        public bool HasDepthTableFiles => DepthTableFiles.Any();

        public int? OutstandingCorrections
        {
            get
            {
                if (!_outstandingCorrections.HasValue)
                {
                    // With Id 0, the outfit's runtime type decides where the count comes from; any
                    // other Id uses the per-outfit query.
                    if (Outfit.CurrentOutfit.Id == 0)
                    {
                        // Whole world set: the count covers that set for this week.
                        if (Outfit.CurrentOutfit is WorldOutfit)
                        {
                            _outstandingCorrections =
                                new GetNumberOfOutstandingCorrections().GetWorldSet(Week, Year);
                        }
                        else if (Outfit.CurrentOutfit is ActiveOutfit)
                        {
                            // Active outfits: the count comes from the query over active outfits
                            // for this week.
                            _outstandingCorrections =
                                new GetNumberOfOutstandingCorrections().GetActiveOutfits(Week, Year);
                        }
                        else if (Outfit.CurrentOutfit is PublicationSelectionOutfit)
                        {
                            // FirstOrDefault gives an empty entry when none matches this year and
                            // week, so the count is 0.
                            _outstandingCorrections =
                                Outfit.OutstandingYearWeek.FirstOrDefault(
                                    x => x.Year == Year && x.Week == Week).OutStanding;
                        }
                    }
                    else
                    {
                        // A regular outfit with a database Id counts its own outstanding
                        // corrections for this week.
                        _outstandingCorrections =
                            new GetNumberOfOutstandingCorrections().Get(Outfit.CurrentOutfit, Week, Year);
                    }
                }


                return _outstandingCorrections.Value;
            }
        }

        /// <summary>
        /// For YearWeek 201605 this gives the NTM folder path, then 201605, then weekly.xml.
        /// </summary>
        public string WeeklyFile
            => Path.Combine(NtmLocations.FullNtmFolderPath, YearWeek.ToString(CultureInfo.InvariantCulture), @"weekly.xml");

        public void ResetOpenCorrections()
        {
            // Clearing the cache and then reading the getter recomputes the count at once, before
            // the change notice goes out.
            _outstandingCorrections = null;
            _ = OutstandingCorrections;
            RaisePropertyChanged(nameof(OutstandingCorrections));
        }

        public void ResetNtmCorrections()
        {
            // Every cache is cleared before any notification, so bound readers that respond
            // rebuild from a fresh query.
            _ntmCorrections = null;
            _blockFiles = null;
            _depthTableFiles = null;
            _noteFiles = null;
            _tracingFiles = null;


            RaisePropertyChanged(nameof(NtmCorrections));
            RaisePropertyChanged(nameof(BlockFiles));
            RaisePropertyChanged(nameof(DepthTableFiles));
            RaisePropertyChanged(nameof(NoteFiles));
            RaisePropertyChanged(nameof(TracingFiles));

            // Outstanding counts are refreshed as well, since corrections may have changed.
            ResetOpenCorrections();
        }
    }
}
