/*
 * Lists the weekly NTM folders on disk that also have chart-update corrections in the database,
 * and reports the latest year-week from disk or from the database. The disk list is cached in a
 * static field that every instance shares until ResetAvailableWeeks clears it. Year-weeks are
 * encoded as year*100+week, so 2024 week 5 is 202405.
 */
using Chartplanner.Helper;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Storage;
using Chartplanner.Storage.Locations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Chartplanner.NTM.Repository
{
    class AvailableNtmWeeks : IAvailableNtmWeeks
    {
        private static List<NtmWeekDataContext> _availableWeeks;

        public void ResetAvailableWeeks()
        {
            _availableWeeks = null;
        }

        public List<NtmWeekDataContext> GetListOfInSyncWeeks()
        {
            if (_availableWeeks == null)
            {
                var availableWeeks = new List<NtmWeekDataContext>();

                // When the NTM root folder is missing, an empty list is returned without caching
                // it, so the next call checks the disk again.
                if (!Directory.Exists(Path.Combine(IO.StorageRootPath, "NTM")))
                    return availableWeeks;

                var directories = NtmLocations.GetWeeklyNtmDirectories();

                if (directories != null)
                {
                    foreach (var directory in directories)
                    {
                        var directoryName = directory;
                        if (directoryName.Contains("\\"))
                        {
                            // Keeps the text from the first "20" onward; the first four characters
                            // then parse as the year and the rest as the week, so "202405" gives
                            // 2024 and 5.
                            directoryName = directory.Substring(directory.IndexOf("20", StringComparison.Ordinal));
                        }

                        int year;
                        int week;
                        if (int.TryParse(directoryName.Substring(0, 4), out year)
                            && int.TryParse(directoryName.Substring(4, directoryName.Length - 4), out week))
                        {
                            // The file check uses the untrimmed directory value, not
                            // directoryName.
                            if (IO.FileExists("\\NTM\\" + directory + "\\weekly.xml"))
                            {
                                // A folder counts only if the database holds at least one
                                // chart-update correction for the same year and week.
                                if (DatabaseConnectionManager.Entities.NtmCorrection.Where(x => x.NtmCorrectionType == (int)NtmCorrectionType.ChartUpdate).Where(x => x.Year == year).Where(x => x.Week == week).FirstOrDefault() != null)
                                {
                                    availableWeeks.Add(new NtmWeekDataContext { Year = year, Week = week });
                                }
                            }
                        }
                    }
                }

                _availableWeeks = availableWeeks.OrderByDescending(x => x.YearWeek).ToList();
            }

            return _availableWeeks;
        }

        public int GetLastAvailableNtmCorrectionYearWeekFromDb()
        {
            var lastest = DatabaseConnectionManager.Entities.NtmCorrection.OrderByDescending(p => p.Year).ThenByDescending(p => p.Week).FirstOrDefault(p => p.NtmCorrectionType == (int)NtmCorrectionType.ChartUpdate);

            // When there are no chart-update corrections, the result is 0.
            if (lastest == null)


                return 0;
            return lastest.YearWeek;
        }

        public int GetLastAvailableNtmYearWeekFromDiskInSync()
        {
            // With no in-sync weeks, the result falls back to 200001.
            var lastYear = 2000;
            var lastWeek = 1;

            var weeks = GetListOfInSyncWeeks();

            if (weeks != null && weeks.Count > 0)
            {
                var lastAvailableWeek = weeks.OrderByDescending(x => x.YearWeek).First();
                lastYear = lastAvailableWeek.Year;
                lastWeek = lastAvailableWeek.Week;
            }
            return (lastYear * 100) + lastWeek;
        }
    }
}
