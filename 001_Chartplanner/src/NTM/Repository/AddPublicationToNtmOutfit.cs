/*
 * Adds publications to an NtmOutfit, either one at a time with feedback to the user or in batches,
 * and saves through the shared DatabaseConnectionManager.Entities context. Lookups by name and
 * both batch adds accept only the PAPER, NP and MISC types. A single add goes through
 * PublicationProxy and raises its change notification after saving. A batch add first detaches the
 * proxy listeners, saves once, then resets the proxy and raises one change notification.
 */
using Chartplanner.DbModel;
using Chartplanner.Helper.Net;
using Chartplanner.Helper.Net.HashSet;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.UserInteraction;
using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.NTM.Repository
{
    public class AddPublicationToNtmOutfit
    {
        /// <summary>
        /// Type filter shared by the name lookup and both AddRange overloads; the Add overload that
        /// takes a Publication does not apply it.
        /// </summary>
        static readonly List<string> _SupportedNtmPublicationTypes = new List<string>
        {
            "PAPER",
            "NP",
            "MISC"
        };

        public static bool Add(NtmOutfit ntmOutfit, string publicationId)
        {
            Check.Argument.IsNotNull(ntmOutfit, "ntmOutfit");
            Check.Argument.IsNotEmpty(publicationId, "publicationId");

            // The match ignores case and is limited to the supported types, so an unknown name or
            // a name of another type gives null and leads to the message below.
            var publication = new GetPublicationByName().Get(publicationId, _SupportedNtmPublicationTypes);

            if (publication == null)
            {
                var informusermanager = new UserInteractionFactory().InformUser;
                var request = new InformUserRequest
                {
                    Title = "Unknown publication",
                    Message = "Publication " + publicationId + " does not exist"
                };

                informusermanager.Inform(request);
                return false;
            }

            return Add(ntmOutfit, publication);
        }

        public static bool Add(NtmOutfit ntmOutfit, Publication publication)
        {
            Check.Argument.IsNotNull(ntmOutfit, "ntmOutfit");
            Check.Argument.IsNotNull(publication, "publication");

            // Duplicates are detected by Id against the outfit's Publication collection; a repeat
            // add informs the user and returns false without saving.
            if (ntmOutfit.Publication.Any(p => p.Id == publication.Id))
            {
                var informusermanager = new UserInteractionFactory().InformUser;
                var request = new InformUserRequest
                {
                    Title = "Already exists",
                    Message = "Publication " + publication.PublicationName + " already exists in outfit"
                };

                informusermanager.Inform(request);
                return false;
            }

            DoAdd(ntmOutfit, publication);
            DatabaseConnectionManager.Entities.SaveChanges();

            // Raised only after SaveChanges returns, so listeners see the saved state.
            ntmOutfit.PublicationProxyRaiseChanged();
            return true;
        }

        static void DoAdd(NtmOutfit ntmOutfit, Publication publication)
        {
            // ReSharper disable once AccessToModifiedClosure
            ntmOutfit.PublicationProxy.Add(publication);
        }

        public static void AddRange(NtmOutfit ntmOutfit, List<Publication> publications)
        {
            // Listeners are detached so the per-item adds below do not each raise events;
            // ResetPublicationProxy and a single change notification follow the save.
            ntmOutfit.RemovePublicationProxyEventListerners();

            foreach (var publication in publications.Where(p => _SupportedNtmPublicationTypes.Contains(p.Type)))
            {
                if (!ntmOutfit.Publication.Any(p => p.Id == publication.Id))
                    DoAdd(ntmOutfit, publication);
            }

            DatabaseConnectionManager.Entities.SaveChanges();

            ntmOutfit.ResetPublicationProxy();
            ntmOutfit.PublicationProxyRaiseChanged();
        }

        public static void AddRange(NtmOutfit ntmOutfit, List<string> publications)
        {
            ntmOutfit.RemovePublicationProxyEventListerners();

            var idList = ntmOutfit.Publication.Select(p => p.Id).ToHashSet();
            // Keyed by exact PublicationName, so names of supported publications must be unique or
            // ToDictionary throws; input names not found here are skipped without telling the
            // user.
            var publicationList = DatabaseConnectionManager.Entities.Publication.Where(p => _SupportedNtmPublicationTypes.Contains(p.Type)).ToDictionary(p => p.PublicationName, p => p);

            foreach (var publication in publications)
            {
                Publication publicationTmp;
                if (publicationList.TryGetValue(publication, out publicationTmp))
                {
                    // idList grows as items are added, so a name repeated in the input list is
                    // added only once.
                    if (!idList.Contains(publicationTmp.Id))
                    {
                        idList.Add(publicationTmp.Id);
                        // ReSharper disable once AccessToModifiedClosure
                        ntmOutfit.Publication.Add(publicationTmp);
                    }
                }
            }

            DatabaseConnectionManager.Entities.SaveChanges();

            ntmOutfit.ResetPublicationProxy();
            ntmOutfit.PublicationProxyRaiseChanged();
        }
    }
}
