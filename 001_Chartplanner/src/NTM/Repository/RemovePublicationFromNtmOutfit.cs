/*
 * Removes one or several publications from an outfit and saves through the shared context.
 */
using Chartplanner.DbModel;
using Chartplanner.Helper.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using System.Collections.Generic;

namespace Chartplanner.NTM.Repository
{
    public class RemovePublicationFromNtmOutfit
    {
        public void Remove(NtmOutfit ntmoutfit, Publication publication)
        {
            Check.Argument.IsNotNull(ntmoutfit, "ntmoutfit");
            Check.Argument.IsNotNull(publication, "publication");

            // A single removal goes only through PublicationProxy and raises no change
            // notification of its own here.
            ntmoutfit.PublicationProxy.Remove(publication);

            DatabaseConnectionManager.Entities.SaveChanges();
        }

        public void RemoveRange(NtmOutfit ntmoutfit, List<Publication> publications)
        {
            Check.Argument.IsNotNull(ntmoutfit, "ntmoutfit");
            Check.Argument.IsNotEmpty(publications, "publications");

            // A batch removal detaches the proxy listeners, removes each publication from both the
            // proxy and the Publication collection, saves once, then resets the proxy and raises
            // one change notification.
            ntmoutfit.RemovePublicationProxyEventListerners();

            foreach (var publication in publications)
            {
                ntmoutfit.PublicationProxy.Remove(publication);
                ntmoutfit.Publication.Remove(publication);
            }

            DatabaseConnectionManager.Entities.SaveChanges();

            ntmoutfit.ResetPublicationProxy();
            ntmoutfit.PublicationProxyRaiseChanged();
        }
    }
}
