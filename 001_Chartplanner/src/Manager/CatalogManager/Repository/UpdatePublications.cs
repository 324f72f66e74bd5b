/*
 * Brings the stored Publication rows, with their parts and replacement links, in line with an
 * incoming array of publications matched by "number~type". When switching supplier, every AVCS and
 * ENC publication and its dependent rows are deleted first. Update then loads the stored
 * publications with parts and replacements into a dictionary. GetListOfPublicationsToUpdate keeps
 * only entries that need a change, and DoUpdatePublications deletes, replaces, updates or inserts
 * each inside a transaction. Most writes are raw SQL that runs at once, while UpdatePublication
 * edits tracked entities that reach the database only through the SaveChanges call in Update,
 * after which the shared context is reset.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;
using Chartplanner.Manager.DatabaseManager;
using Part = Chartplanner.Manager.CatalogManager.DomainEntities.Part;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public class UpdatePublications : IUpdatePublications
    {
        /// <summary>
        /// When switchingToOtherSupplier is true, chart publications are cleared before anything is
        /// compared; progressReporter may be null, and then no messages or percentages are sent.
        /// </summary>
        public void Update(Publication[] publications, bool switchingToOtherSupplier, IProgressReader progressReporter = null)
        {
            if (progressReporter != null)
            {
                progressReporter.SetMessage("Preparing for publications update");
            }

            if (switchingToOtherSupplier)
            {
                // The bulk delete and context reset happen before the stored list is loaded, so
                // the dictionary is built without the removed chart publications.
                DeleteEncPublications();

                DatabaseConnectionManager.ResetEntities();
            }

            // Part and PublicationReplacedBy are loaded eagerly because the equality checks read
            // both collections. ToDictionary throws if two stored rows share a HashKey; lookups
            // below build keys as "{Number}~{Type}", e.g. "1234~PAPER".
            var currentDbListOfPublications = DatabaseConnectionManager.Entities.Publication
                .Include("Part")
                .Include("PublicationReplacedBy")
                .ToDictionary(p => p.HashKey, p => p);


            var publicationsToUpdate = GetListOfPublicationsToUpdate(publications, currentDbListOfPublications);

            if (progressReporter != null)
            {
                progressReporter.SetMessage("Updating publications");
            }
            DoUpdatePublications(publicationsToUpdate, currentDbListOfPublications, progressReporter);

            // Writes the property edits UpdatePublication made on tracked entities; the raw SQL
            // deletes and inserts have already run by this point.
            DatabaseConnectionManager.Entities.SaveChanges();

            DatabaseConnectionManager.ResetEntities();
        }

        private void DoUpdatePublications(List<Publication> publicationsToUpdate, Dictionary<string, Chartplanner.DbModel.Publication> currentDbListOfPublications,
            IProgressReader progressReporter = null)
        {
            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            // Blocked stored publications are deleted. A stored cancelled publication that the
            // feed reinstates is replaced. Others are updated only when they differ. New unblocked
            // ones are inserted.
            // Disposed (committed) also when an update fails, so the shared context keeps no open
            // transaction.
            using var dbTransactionHelper = new DatabaseTransactionHelper(DatabaseConnectionManager.Entities.Database);
            // The transaction is started explicitly before the loop; PrepairNextAction then runs
            // once per publication.
            dbTransactionHelper.BeginTransaction();

            var processCount = 0;
            foreach (var publication in publicationsToUpdate)
            {
                dbTransactionHelper.PrepairNextAction();

                if (currentDbListOfPublications.TryGetValue($"{publication.Number}~{publication.Type}", out Chartplanner.DbModel.Publication dbCurrentPublication))
                {
                    if (publication.IsBlocked)
                    {
                        DeletePublication(dbCurrentPublication);
                    }
                    else
                    {
                        // A reinstated publication goes through ReplacePublication, which deletes
                        // the stored row and inserts a fresh one under a new id instead of editing
                        // it in place.
                        if (dbCurrentPublication.Cancelled && !publication.Cancelled)
                        {
                            ReplacePublication(dbCurrentPublication, publication);
                        }
                        else
                        {
                            // Repeats the filter's test, so a publication equal to its stored row
                            // is never rewritten here.
                            if (!PublicationsAreEqual(dbCurrentPublication, publication))
                            {
                                UpdatePublication(dbCurrentPublication, publication);
                            }
                        }
                    }
                }
                else
                {
                    if (!publication.IsBlocked)
                    {
                        InsertPublication(publication);
                    }
                }

                if (progressReporter != null)
                {
                    // Integer percentage, 100 × count ÷ total: 1 of 3 reports 33, and the last
                    // publication reports 100.
                    progressReporter.SetPercentageCompleted((100 * ++processCount) / publicationsToUpdate.Count);
                }
            }
        }

        /// <summary>
        /// Get the list of Publications to update to the database by comparing it with the stored list of publications.
        /// </summary>
        /// <param name="newPublications"></param>
        /// <param name="storedListOfPublications"></param>
        /// <returns></returns>
        private List<Publication> GetListOfPublicationsToUpdate(Publication[] newPublications, Dictionary<string, Chartplanner.DbModel.Publication> storedListOfPublications)
        {
            // The test mirrors the branches of DoUpdatePublications, so only publications that
            // will cause a write are returned and counted for progress. A new publication that is
            // blocked is dropped, since there is no stored row to delete.
            var result = new List<Publication>();

            foreach (var publication in newPublications)
            {
                if (storedListOfPublications.TryGetValue($"{publication.Number}~{publication.Type}", out var currentPublication))
                {
                    if (publication.IsBlocked || (currentPublication.Cancelled && !publication.Cancelled) || !PublicationsAreEqual(currentPublication, publication))
                    {
                        result.Add(publication);
                    }
                }
                else
                {
                    if (!publication.IsBlocked)
                    {
                        result.Add(publication);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the two publications and determine if these are equal or not. This is done by 
        /// evaluating the fields of the two publications that the user can edit, since these fields are
        /// the only changes that can possibly make these two publications different. These properties are,
        /// Cancelled,Edition,ScaleOrUsagerBand,Description,Layer,Coverage and Parts.
        /// </summary>
        /// <param name="currentPublication">The storedPublication</param>
        /// <param name="newPublication">The publication to compare with</param>
        /// <returns>true if the properties of these two publications are equal otherwise false</returns>
        public bool PublicationsAreEqual(Chartplanner.DbModel.Publication currentPublication, Publication newPublication)
        {
            // Number and Type are not compared because they form the lookup key. The scalar fields
            // are checked first, so the byte-by-byte coverage, part and replacement comparisons
            // run only when all of them match.
            return currentPublication.Cancelled == newPublication.Cancelled
                   && currentPublication.Edition == newPublication.Edition
                   && currentPublication.ScaleOrUsageBand == newPublication.ScaleOrUsageBand
                   && currentPublication.Description == newPublication.Description
                   && currentPublication.Layer == newPublication.Layer
                   && CoveragesAreEqual(currentPublication.Coverage, newPublication.Coverage)
                   && PartsAreEqual(currentPublication, newPublication)
                   && ReplacementsAreEqual(currentPublication, newPublication);

        }

        /// <summary>
        /// Two null arrays are equal and one null is not, so a null and an empty array differ.
        /// Otherwise the lengths must match and then every byte; lengths 4 and 5 fail at once.
        /// </summary>
        private bool CoveragesAreEqual(byte[] coverage1, byte[] coverage2)
        {
            if ((coverage1 == null) && (coverage2 == null))
            {
                return true;
            }
            if ((coverage1 == null) || (coverage2 == null))
            {
                return false;
            }
            if (coverage1.Length != coverage2.Length)
            {
                return false;
            }
            for (var i = 0; i < coverage1.Length; i++)
            {
                if (coverage1[i] != coverage2[i])
                {
                    return false;
                }
            }

            return true;
        }


        private bool ReplacementsAreEqual(Chartplanner.DbModel.Publication currentPublication, Publication newPublication)
        {
            // Null and empty replacement lists count as the same, so a stored empty collection
            // equals an incoming null array.
            if ((currentPublication.PublicationReplacedBy == null || !currentPublication.PublicationReplacedBy.Any()) 
                && (newPublication.PublicationReplacedBy == null || !newPublication.PublicationReplacedBy.Any()))
            {
                return true;
            }

            if ((currentPublication.PublicationReplacedBy == null || !currentPublication.PublicationReplacedBy.Any()) || 
                (newPublication.PublicationReplacedBy == null || !newPublication.PublicationReplacedBy.Any()))
            {
                return false;
            }

            
            var replacementCount = currentPublication.PublicationReplacedBy.Count;

            if (replacementCount != newPublication.PublicationReplacedBy.Length)
            {
                return false;
            }

            // After the counts match, each stored ReplacementPublication must appear somewhere in
            // the incoming array; order is ignored.
            return currentPublication.PublicationReplacedBy.All(p => newPublication.PublicationReplacedBy.ToList().Contains(p.ReplacementPublication));
        }

        
        /// <summary>
        /// Compares a the list of Parts of a publication.
        /// </summary>
        /// <param name="currentPublication">The current stored publication</param>
        /// <param name="publication">The publication to compare with</param>
        /// <returns>true if the list of parts are equal, otherwise false</returns>
        private bool PartsAreEqual(Chartplanner.DbModel.Publication currentPublication, Publication publication)
        {
            // Parts follow the same null-or-empty rule as replacements. After equal counts, each
            // stored part must match some incoming part on edition, description, layer, coverage
            // and scale or usage band, with its PartName compared to the incoming ID; order is
            // ignored.
            if ((currentPublication.Part == null || currentPublication.Part.Count == 0) 
                && (publication.Parts == null || publication.Parts.Length == 0))
            {
                return true;
            }

            if ((currentPublication.Part == null || currentPublication.Part.Count == 0) ||
                (publication.Parts == null || publication.Parts.Length == 0))
            {
                return false;
            }           

            var publicationPartsCount = currentPublication.Part.Count;

            if (publicationPartsCount != publication.Parts.Length)
            {
                return false;
            }

            foreach (var part in currentPublication.Part)
            {
                if (!publication.Parts.Any(p => p.Edition == part.Edition
                                              && p.Description == part.Description
                                              && p.Layer == part.Layer
                                              && CoveragesAreEqual(p.Coverage, part.Coverage)
                                              && p.ScaleOrUsageBand == part.ScaleOrUsageBand
                                              && p.ID == part.PartName))
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Compares the allowed fields of the publication and updates these.
        /// </summary>
        /// <param name="currentPublication"></param>
        /// <param name="updatedPublication"></param>
        private void UpdatePublication(Chartplanner.DbModel.Publication currentPublication, Publication updatedPublication)
        {
            // These assignments change the tracked entity only, so they reach the database when
            // Update calls SaveChanges.
            currentPublication.Cancelled = updatedPublication.Cancelled;
            currentPublication.Edition = updatedPublication.Edition;
            currentPublication.ScaleOrUsageBand = updatedPublication.ScaleOrUsageBand;
            currentPublication.Description = updatedPublication.Description;
            currentPublication.Layer = updatedPublication.Layer;
            currentPublication.Coverage = updatedPublication.Coverage;

            // Parts are rewritten only when they differ. Stored rows are deleted before the new
            // set is inserted, so old and new rows never sit side by side.
            if (!PartsAreEqual(currentPublication, updatedPublication))
            {
                DeleteParts(currentPublication.Id);
                InsertParts(updatedPublication.Parts, currentPublication.Id);
            }

            // Replacement links use the same delete-then-insert step, again only when they differ.
            if (!ReplacementsAreEqual(currentPublication, updatedPublication))
            {
                DeleteReplacedBy(currentPublication.Id);
                InsertReplacedBy(updatedPublication.PublicationReplacedBy, currentPublication.Id);
            }
        }

        /// <summary>
        /// Deletes the parts for a publication
        /// </summary>
        /// <param name="publicationId"></param>
        private void DeleteParts(long publicationId)
        {
            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                "delete from Part where publicationId = @publicationId;",
                new SQLiteParameter("@publicationId", publicationId));
        }

        /// <summary>
        /// Deletes the replaced by for a publication
        /// </summary>
        /// <param name="publicationId"></param>
        private void DeleteReplacedBy(long publicationId)
        {
            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    "delete from PublicationReplacedBy where publicationId = @publicationId;",
                    new SQLiteParameter("@publicationId", publicationId));
        }

        /// <summary>
        /// Deletes a publication
        /// </summary>
        /// <param name="publication"></param>
        private void DeletePublication(Chartplanner.DbModel.Publication publication)
        {
            // Rows that reference the publication id are removed first: parts, replacement links,
            // graphics of its notice corrections, the corrections, then outfit items. The
            // publication row goes last. Graphics must go before the corrections, because their
            // subquery reads the correction ids.
            DeleteParts(publication.Id);
            DeleteReplacedBy(publication.Id);

            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    "delete from NtmCorrectionGraphic where NtmCorrectionId in (select id from NtmCorrection where publicationId = @publicationId);",
                    new SQLiteParameter("@publicationId", publication.Id));

            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    "delete from NtmCorrection where publicationId = @publicationId;",
                    new SQLiteParameter("@publicationId", publication.Id));

            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    "delete from NtmOutfitItem where publicationId = @publicationId;",
                    new SQLiteParameter("@publicationId", publication.Id));

            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    "delete from publication where id = @publicationId;",
                    new SQLiteParameter("@publicationId", publication.Id));
        }

        /// <summary>
        /// Deletes all chart publications within the database
        /// </summary>
        private void DeleteEncPublications()
        {
            // Uses the same child-first order, limited to publications of type AVCS or ENC, and
            // ends with the publication rows themselves.
            DatabaseConnectionManager.Entities.Database
                .ExecuteSqlCommand("delete from Part where publicationId in (select id from publication where type = 'AVCS' or type = 'ENC') ");

            DatabaseConnectionManager.Entities.Database
                .ExecuteSqlCommand("delete from PublicationReplacedBy where publicationId in (select id from publication where type = 'AVCS' or type = 'ENC') ");

            DatabaseConnectionManager.Entities.Database
                .ExecuteSqlCommand("delete from NtmOutfitItem where publicationId in (select id from publication where type = 'AVCS' or type = 'ENC') ");

            DatabaseConnectionManager.Entities.Database
                .ExecuteSqlCommand("delete from publication where type = 'AVCS' or type = 'ENC' ");
        }

        /// <summary>
        /// Insert a publication to the database
        /// </summary>
        /// <param name="publication"></param>
        /// <returns>The id of the inserted publication</returns>
        private long InsertPublication(Publication publication)
        {
            // Edition, scale or usage band, layer and coverage are sent as DBNull when null;
            // description and cancelled are passed as they are.
            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                @"INSERT INTO [Publication]([Publication],[Type],[Edition],[Description],[ScaleOrUsageBand],[Layer],[Coverage],[Cancelled])
VALUES(@id,@type,@edition,@description,@scaleOrUsageBand,@layer,@coverage,@cancelled);",
                new SQLiteParameter("id", publication.Number),
                new SQLiteParameter("type", publication.Type),
                new SQLiteParameter("edition", publication.Edition ?? (object) DBNull.Value),
                new SQLiteParameter("description", publication.Description),
                new SQLiteParameter("scaleOrUsageBand", publication.ScaleOrUsageBand ?? (object) DBNull.Value),
                new SQLiteParameter("layer", publication.Layer ?? (object) DBNull.Value),
                new SQLiteParameter("coverage", publication.Coverage ?? (object) DBNull.Value),
                new SQLiteParameter("cancelled", publication.Cancelled));

            // The new id is read back by publication number and type, the same pair used for the
            // lookup key; First throws if the insert left no matching row.
            var publicationId = DatabaseConnectionManager.Entities.Database.SqlQuery<long>(
                "select id from Publication where publication = @publication and type = @type"
                , new SQLiteParameter("@publication", publication.Number)
                , new SQLiteParameter("@type", publication.Type)).First();

            // Child rows are linked to the id just read; both helpers return without writing when
            // their collection is null.
            InsertReplacedBy(publication.PublicationReplacedBy, publicationId);

            InsertParts(publication.Parts, publicationId);

            return publicationId;
        }

        /// <summary>
        /// Inserts the parts of a publication
        /// </summary>
        /// <param name="parts"></param>
        /// <param name="publicationId"></param>
        private static void InsertParts(ICollection<Part> parts, long publicationId)
        {
            // A null collection inserts nothing, and an empty one writes no rows either.
            if (parts == null)
            {
                return;
            }
            foreach (var part in parts)
            {
                const string partSql =
                    @"INSERT INTO [Part]([Part],[Edition],[Description],[ScaleOrUsageBand],[Layer],[Coverage],[PublicationId])
                            VALUES(@Part,@Edition,@description,@scaleOrUageBand,@layer,@coverage,@publicationId)";

                // The part's ID goes into the Part column, the value PartsAreEqual later compares
                // with PartName.
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(partSql,
                        new SQLiteParameter("@Part", part.ID ?? (object) DBNull.Value),
                        new SQLiteParameter("@Edition", part.Edition ?? (object) DBNull.Value),
                        new SQLiteParameter("@description", part.Description),
                        new SQLiteParameter("@scaleOrUageBand", part.ScaleOrUsageBand),
                        new SQLiteParameter("@layer", part.Layer),
                        new SQLiteParameter("@coverage", part.Coverage),
                        new SQLiteParameter("@publicationId", publicationId));
            }
        }

        /// <summary>
        /// Inserts the Replaced by values for a publication
        /// </summary>
        /// <param name="replacedBys"></param>
        /// <param name="publicationId"></param>
        private static void InsertReplacedBy(ICollection<string> replacedBys, long publicationId)
        {
            // A null collection inserts nothing.
            if (replacedBys == null)
            {
                return;
            }

            foreach (var replacement in replacedBys)
            {
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    @"INSERT INTO [PublicationReplacedBy]([PublicationId],[ReplacementPublication])
                            VALUES(@PublicationId,@ReplacementPublication)",
                    new SQLiteParameter("@PublicationId", publicationId),
                    new SQLiteParameter("@ReplacementPublication", replacement));
            }
        }

        /// <summary>
        /// Replaces a Publication with another and removes this as well as all directives that are using this publication in the database
        /// </summary>
        /// <param name="currentPublication"></param>
        /// <param name="newPublication"></param>
        private void ReplacePublication(Chartplanner.DbModel.Publication currentPublication, Publication newPublication)
        {
            // Outfit links are copied into a list before DeletePublication removes the
            // NtmOutfitItem rows, and are then reattached to the new id. The old publication's
            // notice corrections and their graphics are deleted and not recreated.
            var outfits = currentPublication.NtmOutfit.ToList();

            DeletePublication(currentPublication);

            // InsertPublication also writes the new publication's parts and replacement links
            // before returning its id.
            var newPubId = InsertPublication(newPublication);

            foreach (var outfit in outfits)
            {
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    @"INSERT INTO [NtmOutfitItem]([PublicationId],[NtmOutfitId])
                            VALUES(@publicationId,@ntmOutfitId)",
                    new SQLiteParameter("@publicationId", newPubId),
                    new SQLiteParameter("@ntmOutfitId", outfit.Id));
            }
        }
    }
}
