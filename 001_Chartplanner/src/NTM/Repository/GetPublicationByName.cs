/*
 * Returns the first publication whose name matches while ignoring case, by upper-casing both
 * sides, and whose Type is in the given list, or null when none does.
 */
using Chartplanner.DbModel;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.NTM.Repository
{
    public class GetPublicationByName
    {
        public Publication Get(string name, List<string> publicationTypes)
        {
            Check.Argument.IsNotEmpty(name, "name");
            Check.Argument.IsNotEmpty(publicationTypes, "publicationTypes");

            return DatabaseConnectionManager.Entities.Publication.FirstOrDefault(p => p.PublicationName.ToUpper() == name.ToUpper() && publicationTypes.Contains(p.Type));
        }
    }
}
