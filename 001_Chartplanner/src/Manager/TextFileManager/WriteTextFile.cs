/*
 * Writes the route legs and the publication list to a tab-separated text file, replacing any
 * existing file. The route section comes first, with one row per leg. The publication section
 * follows, either as bare names or with description, scale and expiry date under a header that
 * ImportText removes when the list is read back.
 */
using Chartplanner.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace Chartplanner.Manager.TextFileManager
{
    public class WriteTextFile
    {

        public static void Write(string fileName,List<Publication> publications, ReadOnlyObservableCollection<ILeg> legs, bool includeDescription = false)
        {
            StringBuilder sb = new StringBuilder();

    
            if (legs.Count > 0)
            {
                sb.AppendLine("Route");
                sb.AppendLine("From\tTo\tDistance\tDTG\tCourse\tLeg type");

                foreach (ILeg leg in legs)
                {
                    string from = leg.From.PositionString;
                    string to = leg.To.PositionString;
                    string distance = leg.DistanceString;
                    string course = leg.InitialCourseString;
                    // The leg type is taken from the leg's start waypoint.
                    string legType = leg.From.LegTypeString;

                    // The DTG column is always written empty, which keeps six columns in line with
                    // the header.
                    sb.AppendLine($"{from}\t{to}\t{distance}\t{""}\t{course}\t{legType}");
                }
                // Two blank lines separate the route section from the publication list.
                sb.AppendLine();
                sb.AppendLine();
            }

            if (publications.Count > 0)
            {
                if (includeDescription)
                {
                    sb.AppendLine("Publication\tDescription\tScale\tExpire date");
                    foreach (Publication publication in publications)
                    {
                        if (publication.Permit != null)
                        {
                            // The expiry date is written as yyyy-MM-dd, for example 2024-03-31.
                            // Publications without a permit get only the first three columns.
                            sb.AppendLine($"{publication.Name}\t{publication.Description}\t{publication.ScaleOrUsageBand}\t{publication.Permit.ExpireDate.ToString("yyyy-MM-dd")}");
                        }
                        else
                        {
                            sb.AppendLine($"{publication.Name}\t{publication.Description}\t{publication.ScaleOrUsageBand}");
                        }
                    }
                }
                else
                {
                    foreach (Publication publication in publications)
                    {
                        // Without descriptions there is no header, so the file is just one name
                        // per line, which ImportText can read back directly.
                        sb.AppendLine($"{publication.Name}");
                    }
                }
            }

            // Even with no legs and no publications, an empty file is written.
            File.WriteAllText(fileName, sb.ToString());
        }
    }
}
