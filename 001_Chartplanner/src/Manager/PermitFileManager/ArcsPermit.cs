/*
 * Reads ARCS permits from an .ncp text file, one permit per line. The text before "+" names the
 * chart series, and four characters from index 8 give the expiry year and month. A line whose
 * series has no "ARCS" publication in the model is skipped without notice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Chartplanner.Model;

namespace Chartplanner.Manager.PermitFileManager
{
    public class ArcsPermit : IPermitFile
    {
        public List<Permit> Open(string fileName, IMainModel model)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                List<Permit> permits = new List<Permit>();
                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    if (line != null && line.Length >= 10)
                    {
                        // IndexOf returns -1 when a line has no "+", and Substring(0, -1) throws,
                        // which ends the whole read.
                        string serie = line.Substring(0, line.IndexOf("+"));
                        // e.g. 007725029+4FD1-905B
                        DateTime expireDate = DateTime.ParseExact(line.Substring(8, 4), "yyMM", null);
                        // The permit runs to the last day of its month: "2403" parses to 1 March
                        // 2024, plus one month gives 1 April, minus one day gives 31 March.
                        expireDate = expireDate.AddMonths(1);
                        expireDate = expireDate.AddDays(-1);
                        Publication? publication = model.GetPublicationByTypeAndName("ARCS" + serie);
                        if (publication != null)
                        {
                            permits.Add(new Permit(publication, expireDate, 0));
                        }
                    }
                }
                return permits;
            }
        }

        /// <summary>
        /// Only the extension is checked, without regard to case, so any .ncp file is treated as an
        /// ARCS permit file.
        /// </summary>
        public bool CheckFile(string fileName)
        {
            return Path.GetExtension(fileName).ToLower() == ".ncp";
        }
    }
}
