/*
 * Synchronizes the set of NtM outfits between the local database and the remote NtM update
 * service, in a direction chosen by a global setting. On the outfit master, every local outfit is
 * packed with its publications into one save request and uploaded. On any other installation, the
 * remote outfits are downloaded and the local tables are changed to match them: outfits are
 * matched by name, and publications are linked or unlinked by name and type. Both directions send
 * the same identity fields: application name and version, plus ship id, API key and MAC address
 * from the current license and system information. A non-success result from the service throws an
 * exception, and the service message is kept as its inner exception.
 */
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Settings;
using Chartplanner.License;
using Chartplanner.Manager.SystemInformationHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DbNtmOutfit = Chartplanner.DbModel.NtmOutfit;
using DbPublication = Chartplanner.DbModel.Publication;
using NtmOutfitPublication = Chartplanner.NtmUpdateService.NtmPublication;

namespace Chartplanner.Services.NtmUpdateService
{
    public class ExecuteSynchronize : IExecuteSynchronize
    {
        /// <summary>
        /// The NtmOutfitMaster setting picks exactly one direction per call. The master pushes its
        /// outfits and never reads the remote ones back, while every other installation pulls and
        /// never uploads.
        /// </summary>
        public void Execute()
        {
            var isNtmOutfitMaster = GlobalSettingsManager.GetSetting<bool>(s => s.NtmOutfitMaster);

            if (isNtmOutfitMaster)
            {
                SaveNtmOutfits();
            }
            else
            {
                GetNtmOutfitFromDalmefen();
            }
        }

        /// <summary>
        /// Makes the local outfit table mirror the service reply. Outfits come in by Name, links
        /// are added and removed by publication name and type, and local outfits missing from the
        /// reply are deleted. One SaveChanges commits everything, and a fallback outfit is added if
        /// the table ends up empty.
        /// </summary>
        private void GetNtmOutfitFromDalmefen()
        {
            var assemblyName = ApplicationInformation.AssemblyName;

            var request = new Chartplanner.NtmUpdateService.GetNtmOutfitsRequestV1
                              {
                                  Application =
                                      new Chartplanner.NtmUpdateService.ApplicationInfo
                                          {
                                              Version = assemblyName.Version, 
                                              Name = assemblyName.Name
                                          }, 
                                  ShipId = LicenseFactory.Manager.CurrentLicense.ShipId, 
                                  ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey, 
                                  MacAddress =
                                      SystemInformationFactory
                                          .Controllers.GetMacAddress.Get()
                              };

            var result = new NtmUpdateServiceFactory().NtmUpdateService.GetNtmOutfitsV1(request);

            // This check comes before any database access, so a failed download leaves the local
            // outfits and links exactly as they were.
            if (result.Result
                != Chartplanner
                    .NtmUpdateService.ProcessNtmUpdateResult.Success)
            {
                throw new Exception(
                    "Cannot download NtM outfit", 
                    new Exception(result.ResultMessage));
            }

            foreach (var ntmOutfit in result.NtmOutfit)
            {
                var dbNtmOutfit =
                    DatabaseConnectionManager.Entities
                                             .NtmOutfit.FirstOrDefault(
                                                 p =>
                                                 p.Name
                                                 == ntmOutfit
                                                     .Name);

                // A new outfit copies IsActive and Name from the reply. An existing outfit only
                // has IsActive overwritten, and only when it differs.
                if (dbNtmOutfit == null)
                {
                    dbNtmOutfit = new DbNtmOutfit
                                      {
                                          IsActive = ntmOutfit.IsActive, 
                                          Name = ntmOutfit.Name
                                      };

                    DatabaseConnectionManager.Entities.NtmOutfit.Add(
                        dbNtmOutfit);
                }
                else if (dbNtmOutfit.IsActive != ntmOutfit.IsActive)
                {
                    dbNtmOutfit.IsActive = ntmOutfit.IsActive;
                }

                // Only publications that already exist in the Publication table can be linked. A
                // publication id and type pair from the reply that matches no local row is skipped
                // without being created.
                foreach (var ntmPublication in ntmOutfit.Publications)
                {
                    var dbNtmPublication =
                        dbNtmOutfit.Publication.FirstOrDefault(
                            p =>
                            p.PublicationName == ntmPublication.PublicationId
                            && p.Type == ntmPublication.PublicationType);

                    if (dbNtmPublication == null)
                    {
                        // The outfit does not hold this publication yet, so the global table is
                        // searched with the same name-and-type key.
                        dbNtmPublication =
                            DatabaseConnectionManager.Entities.Publication
                                                     .FirstOrDefault(
                                                         p =>
                                                         p
                                                             .PublicationName
                                                         == ntmPublication
                                                             .PublicationId
                                                         && p.Type
                                                         == ntmPublication
                                                             .PublicationType);

                        if (dbNtmPublication != null)
                        {
                            // Links are changed through PublicationProxy on the UI dispatcher.
                            // Dispatcher.Invoke blocks until the delegate has run, so each change
                            // is finished before the loop moves on.
                            Application.Current.Dispatcher.Invoke(
                                delegate
                                    {
                                        dbNtmOutfit.PublicationProxy
                                                   .Add(
                                                       dbNtmPublication);
                                    });
                        }
                    }
                }

                // Removes links that the reply no longer lists for this outfit. ToList takes a
                // snapshot first, so removing through the proxy does not change the collection
                // being enumerated.
                foreach (
                    var publication in
                        dbNtmOutfit.Publication.ToList())
                {
                    if (
                        !ntmOutfit.Publications.Any(
                            p =>
                            publication.PublicationName
                            == p.PublicationId
                            && publication.Type
                            == p.PublicationType))
                    {
                        Application.Current.Dispatcher.Invoke(
                            delegate
                                {
                                    dbNtmOutfit.PublicationProxy
                                               .Remove(
                                                   publication);
                                });
                    }
                }
            }

            // Deletes local outfits whose name is absent from the reply. Example: local outfits A,
            // B and C with a reply of A and C means B has each publication unlinked and is then
            // removed, while A and C stay.
            foreach (
                var dbNtmOutfit in
                    DatabaseConnectionManager.Entities
                                             .NtmOutfit.ToList())
            {
                if (
                    !result.NtmOutfit.Any(
                        p => p.Name == dbNtmOutfit.Name))
                {
                    foreach (
                        var publication in
                            dbNtmOutfit.Publication.ToList())
                    {
                        Application.Current.Dispatcher.Invoke(
                            delegate
                                {
                                    dbNtmOutfit.PublicationProxy.Remove(
                                        publication);
                                });
                    }

                    DatabaseConnectionManager.Entities.NtmOutfit.Remove(
                        dbNtmOutfit);
                }
            }

            // This single SaveChanges commits every add, IsActive change and removal made by the
            // loops above.
            DatabaseConnectionManager.Entities.SaveChanges();

            // Ensure that there's at least one available NtmOutfit in the database.
            if (DatabaseConnectionManager.Entities
                                         .NtmOutfit.Count() < 1)
            {
                // Example: a reply with no outfits deletes every local one in the loop above, so
                // an active outfit named Default is added and saved. After a successful pull the
                // table is never left empty.
                DatabaseConnectionManager.Entities.NtmOutfit.Add(
                    new DbNtmOutfit { IsActive = true, Name = "Default" });

                DatabaseConnectionManager.Entities.SaveChanges();
            }
        }

        /// <summary>
        /// Builds the upload from every local outfit. PublicationName maps to PublicationId and
        /// Type maps to PublicationType, which is the reverse of the mapping used by the pull. The
        /// whole set goes to the service in one request.
        /// </summary>
        private static void SaveNtmOutfits()
        {
            var ntmOutfits = new List<Chartplanner.NtmUpdateService.NtmOutfit>();

            foreach (var dbNtmOutfit in DatabaseConnectionManager.Entities.NtmOutfit)
            {
                var ntmOutfitPublications = new List<NtmOutfitPublication>();
                foreach (var publication in dbNtmOutfit.Publication)
                {
                    ntmOutfitPublications.Add(new NtmOutfitPublication
                                                  {
                                                      PublicationId =
                                                          publication.
                                                              PublicationName,
                                                      PublicationType =
                                                          publication.Type
                                                  });
                }

                ntmOutfits.Add(new Chartplanner.NtmUpdateService.NtmOutfit
                                   {
                                       IsActive =
                                           dbNtmOutfit
                                           .IsActive,
                                       Name =
                                           dbNtmOutfit.Name,
                                       Publications =
                                           ntmOutfitPublications.ToArray()
                                   });
            }

            var assemblyName = ApplicationInformation.AssemblyName;

            var request = new Chartplanner.NtmUpdateService.SaveNtmOutfitsRequestV1
                              {
                                  Application =
                                      new Chartplanner.NtmUpdateService.ApplicationInfo
                                          {
                                              Version = assemblyName.Version,
                                              Name = assemblyName.Name
                                          }, 
                                  ShipId = LicenseFactory.Manager.CurrentLicense.ShipId, 
                                  ApiKey = LicenseFactory.Manager.CurrentLicense.ApiKey, 
                                  MacAddress = SystemInformationFactory.Controllers.GetMacAddress.Get(), 
                                  NtmOutfits = ntmOutfits.ToArray()
                              };

            var result =
                new NtmUpdateServiceFactory().NtmUpdateService.
                                              SaveNtmOutfitsV1(request);

            // The generic message is replaced only when the service text reports no active digital
            // NtM subscription. In that case the user sees the service text followed by a support
            // contact line, and the raw service message stays as the inner exception either way.
            if (result.Result != Chartplanner.NtmUpdateService.ProcessNtmUpdateResult.Success)
            {
                var message = "Cannot upload NtM outfit";
                if (result.ResultMessage.Contains("does not have an active digital NtM subscription"))
                {
                    message = result.ResultMessage + Environment.NewLine + "Contact support@ntm-service.example for more information.";
                }

                throw new Exception(
                    message, 
                    new Exception(result.ResultMessage));
            }
        }
    }
}
