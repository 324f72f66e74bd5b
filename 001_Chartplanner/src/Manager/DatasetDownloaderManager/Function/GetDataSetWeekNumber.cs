/*
 * Parses a year and week from fixed character positions in a metadata text file.
 */
using System;
using System.IO;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Manager.DatasetDownloaderManager.Function
{
    public class GetDataSetWeekNumber
    {
        public YearWeek Get(string dataSetSerialFullPath)
        {
            string serialContents = File.ReadAllText(dataSetSerialFullPath);
            if (string.IsNullOrEmpty(serialContents))
            {
                throw new Exception("Could not retrieve the ENC year week status from " + dataSetSerialFullPath);
            }
            // If characters 4-5 are "07" and characters 7-8 are "23", the result is year 2023,
            // week 7. Text shorter than 9 characters throws from Substring, and non-digits throw
            // FormatException.
            int year = int.Parse(serialContents.Substring(7, 2)) + 2000;
            int week = int.Parse(serialContents.Substring(4, 2));
            return new YearWeek(year, week);
        }
    }
}
