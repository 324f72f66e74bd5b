using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Chartplanner.Model;

namespace Chartplanner.Manager.PermitFileManager
{
    /// <summary>
    /// Reads ENC permits from ".pmt" files or ".txt" files with the expected header rows.
    /// </summary>
    public class EncPermit : IPermitFile
    {
        public List<Permit> Open(string fileName, IMainModel model)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                List<Permit> permits = new List<Permit>();
                // Publications made of several cells, used when a cell has no publication of its
                // own.
                List<Publication> groupedPublications = model.Publications.Where(p => p.Type.Name == "ENC" && p.HasParts).ToList();
                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    // Blank lines, short lines and header lines starting with ":" are skipped.
                    if (string.IsNullOrWhiteSpace(line) || line.Length < 10
                        || line.StartsWith(":")) continue;

                    // The first 8 characters are the cell name, the next 8 the expiry date as
                    // yyyyMMdd.
                    string publicationID = line.Substring(0, 8);
                    DateTime expireDate = DateTime.ParseExact(line.Substring(8, 8), "yyyyMMdd", null);
                    Publication? publication = model.GetPublicationByTypeAndName("ENC" + publicationID);
                    if (publication != null)
                    {

                        permits.Add(new Permit(publication, expireDate, 0));
                    }
                    else
                    {
                        // A cell that belongs to a grouped publication adds that publication once,
                        // taking the expiry date of the first matching cell.
                        foreach (Publication groupedPublication in groupedPublications.Where(s =>
                                     s.Parts.Any(p => p.Id == publicationID)))
                        {
                            if (permits.All(p => p.Publication.Name != groupedPublication.Name))
                            {
                                permits.Add(new Permit(groupedPublication, expireDate, 0));
                                break;
                            }
                        }
                    }

                }
                return permits;
            }
        }

        public bool CheckFile(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLower();
            switch (extension)
            {
                case ".pmt":
                    return true;
                case ".txt":
                    // ReSharper disable once CommentTypo
                    /*
                     Own cells: (19 02 2018 09:15:34, ec_cell_issue_date replaced by 01 Jun 2018)
                    Some rows are skipped to improve readabilty ...

                    In the textfile the 3rd position determines which subscriptions are own cells.
                    Due to there are 3 services (ARCS, ENC, RCDS) at this moment.

                    Checking solely the 3rd column won't garantue this file contains ENC.
                    So allign check with the :U1D3_27/2/2018 3:52:49 PM= checkurl. It contains :ENC as wel.
                    */
                    List<string> headerRows = File.ReadAllText(fileName).Split('\r').Take(3).ToList();

                    return
                        (headerRows.Count() == 3
                        && headerRows[0].Trim().StartsWith(":DATE")
                        && headerRows[1].Trim().StartsWith(":VERSION")
                        && headerRows[2].Trim().StartsWith(":ENC"));
                default:
                    return false;
            }
        }
    }
}
