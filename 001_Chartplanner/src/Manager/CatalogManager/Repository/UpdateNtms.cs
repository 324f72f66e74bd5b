/*
 * Brings the stored notice corrections (NtmCorrection rows and their graphic rows) in line with an
 * incoming array of notices. Update reads the stored notices once into a dictionary keyed
 * "publication~number~year~week". GetListOfNtmsToUpdate then keeps only notices that need a
 * change, and DoUpdateNtms cancels, deletes or inserts each one inside a DatabaseTransactionHelper
 * scope while reporting progress. The key text built by the SQL in GetCurrentNotices must match
 * the C# interpolated keys exactly, or stored notices look new. Missing publications are collected
 * during the loop and raised together at the end as NtmUpdateFailedException.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Chartplanner.BackgroundTasks;
using Chartplanner.NTM;
using Chartplanner.Manager.CatalogManager.DomainEntities;
using Chartplanner.Manager.CatalogManager.Validators;
using Chartplanner.Manager.DatabaseManager;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public class UpdateNtms : IUpdateNtms
    {
        public void Update(Ntm[] ntms, IProgressReader progressReporter = null)
        {
            // A null or empty array returns before any message is set or any row is read.
            if (ntms == null || ntms.Length==0)
            {
                return;
            }
            if (progressReporter != null)
            {
                progressReporter.SetMessage("Preparing for NtM updates");
            }

            // The stored notices are read once and shared by the filter and the apply step, so
            // both decide against the same snapshot.
            var currentListOfNtms = GetCurrentNotices();

            var noticesToUpdate = GetListOfNtmsToUpdate(ntms, currentListOfNtms);

            if (progressReporter != null)
            {
                progressReporter.SetMessage("Updating NtMs");
            }

            DoUpdateNtms(noticesToUpdate, currentListOfNtms, progressReporter);
        }

        private void DoUpdateNtms(List<Ntm> noticesToUpdate, Dictionary<string, NoticeHelper> currentListOfNtms, IProgressReader progressReporter = null)
        {
            // The filter can leave nothing to do; returning here skips the progress reset and the
            // transaction helper.
            if (noticesToUpdate == null || !noticesToUpdate.Any())
            {
                return;
            }

            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            // Missing publications are gathered instead of thrown at once, so one unknown
            // publication does not stop the remaining notices from being processed.
            List<PublicationNotFoundException> exceptions = new List<PublicationNotFoundException>();

            // Every write for this batch runs while this helper is alive, and PrepairNextAction is
            // called once before each notice.
            using (var dbTransactionHelper = new DatabaseTransactionHelper(DatabaseConnectionManager.Entities.Database))
            {
                var processCount = 0;
                foreach (var ntm in noticesToUpdate)
                {
                    dbTransactionHelper.PrepairNextAction();

                    // Same key layout as GetCurrentNotices: for publication "P1", notice 12, year
                    // Y and week 5 the key is "P1~12~Y~5".
                    if (currentListOfNtms.TryGetValue($"{ntm.Publication}~{ntm.Number}~{ntm.Year}~{ntm.Week}",
                        out NoticeHelper existingNtm))
                    {
                        // A stored in-force notice that arrives no longer in force is cancelled.
                        // This test comes before IsBlocked, so a blocked notice that has also
                        // lapsed is cancelled rather than deleted.
                        if (!ntm.Inforce && existingNtm.Inforce)
                        {
                            CancelNtm(existingNtm.NoticeId, ntm);
                        }
                        else
                        {
                            if (ntm.IsBlocked)
                            {
                                DeleteNtm(existingNtm.NoticeId);
                            }
                        }
                    }
                    else
                    {
                        // A new notice is inserted only when unblocked; the filter has already
                        // dropped blocked ones, so this repeats that rule.
                        if (!ntm.IsBlocked)
                        {
                            try
                            {
                                InsertNtm(ntm);
                            }
                            catch (PublicationNotFoundException ex)
                            {
                                exceptions.Add(ex);
                            }
                        }
                    }

                    if (progressReporter != null)
                    {
                        // The pre-increment lets the last notice reach exactly 100, and
                        // multiplying before the integer division keeps precision: 3 of 7 gives
                        // 300 / 7 = 42.
                        progressReporter.SetPercentageCompleted((100 * ++processCount) / noticesToUpdate.Count);
                    }
                }
            }
            // Raised only after the using block has ended, so every other notice in the batch has
            // already been written.
            if (exceptions.Any())
            {

                throw new NtmUpdateFailedException("Updating the NtMs resulted in errors", exceptions);
            }

        }

        /// <summary>
        /// Applies the same branch rules as DoUpdateNtms, so only notices that will cause a write
        /// are returned and counted for progress.
        /// </summary>
        private List<Ntm> GetListOfNtmsToUpdate(Ntm[] ntms, Dictionary<string, NoticeHelper> currentListOfNtms)
        {
            var result = new List<Ntm>();

            foreach (var ntm in ntms)
            {
                if (currentListOfNtms.TryGetValue($"{ntm.Publication}~{ntm.Number}~{ntm.Year}~{ntm.Week}", out NoticeHelper existingNtm))
                {
                    // && binds tighter than ||, so this reads as "newly lapsed (incoming not in
                    // force while stored in force) or blocked".
                    if (!ntm.Inforce && existingNtm.Inforce || ntm.IsBlocked)
                    {
                        result.Add(ntm);
                    }
                }
                else
                {
                    if (!ntm.IsBlocked)
                    {
                        result.Add(ntm);
                    }
                }
            }
            return result;
        }

        private void CancelNtm(long noticeId, Ntm ntm)
        {
            // With a cancellation year, the cancel week and year are stored too. Without one, only
            // Inforce and Corrected are cleared, and any stored cancel fields stay as they are.
            if (ntm.CancelledYear != null)
            {
                const string sql = "update NtmCorrection set CancelledWeek = @week, CancelledYear=@year,Inforce = 0, Corrected = 0 where Id = @ntmId";
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(sql,
                    new SQLiteParameter("@ntmId", noticeId),
                    new SQLiteParameter("@week", ntm.CancelledWeek),
                    new SQLiteParameter("@year", ntm.CancelledYear));
            }
            else
            {
                const string sql = "update NtmCorrection set Inforce = 0, Corrected = 0 where Id = @ntmId";
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(sql,
                    new SQLiteParameter("@ntmId", noticeId));
            }
        }

        private Dictionary<string, NoticeHelper> GetCurrentNotices()
        {
            // HashKey is built in SQL with the same "~" separators as the C# keys; year and week
            // are cast to text so they concatenate as plain numbers.
            var currentEntries = DatabaseConnectionManager.Entities.Database.SqlQuery<NoticeHelper>(
                    "select p.publication || '~' || n.Notice || '~' || CAST(n.year as nvarchar(6))|| '~' || CAST(n.week as nvarchar(6)) as HashKey, n.id as NoticeId,n.inforce as Inforce " +
                    " from NtmCorrection n " +
                    " join publication p on n.publicationId = p.Id");

            var result = new Dictionary<string, NoticeHelper>();
            foreach (var ntm in currentEntries)
            {
                // Duplicate keys keep the first row returned; Dictionary.Add would throw on a
                // repeat, so this check is needed.
                if (!result.ContainsKey(ntm.HashKey))
                {
                    result.Add(ntm.HashKey, ntm);
                }
            }

            return result;
        }

        private void DeleteNtm(long ntmId)
        {
            // Graphic rows are removed before the correction row they point at.
            DatabaseConnectionManager.Entities.Database
                .ExecuteSqlCommand(
                    @"delete from NtmCorrectionGraphic where NtmCorrectionId in (select id from NtmCorrection where id = @ntmId);"
                    , new SQLiteParameter("@ntmId", ntmId));

            DatabaseConnectionManager.Entities.Database
                .ExecuteSqlCommand(
                    "delete from NtmCorrection where Id = @ntmId;"
                    , new SQLiteParameter("@ntmId", ntmId));
        }

        private void InsertNtm(Ntm ntm)
        {
            // Only publications of type PAPER, MISC or NP can carry notices; SingleOrDefault
            // yields null when none matches and throws when several do.
            var publicationId = DatabaseConnectionManager.Entities.Database
                .SqlQuery<int?>("select p.id from publication p where (p.type ='PAPER' or p.type='MISC' or p.type='NP') " +
                                "and p.publication=@pubName", new SQLiteParameter("@pubName", ntm.Publication)).SingleOrDefault();

            if (publicationId == null)
            {
                // Caught in DoUpdateNtms and added to its list, so the loop moves on to the next
                // notice.
                throw new PublicationNotFoundException(ntm.Publication + " not found");
            }

            const string sql =
                @"INSERT INTO [NtmCorrection]([Notice],[Week],[Year],[Corrected],[PublicationId],[Inforce],[CancelledWeek],[CancelledYear],[NtmCorrectionType])
     VALUES(@Notice,@Week,@Year,0,@PublicationId,@Inforce,@CancelledWeek,@CancelledYear,@NtmCorrectionType)";

            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(sql,
                new SQLiteParameter("@Notice", ntm.Number),
                new SQLiteParameter("@Week", ntm.Week),
                new SQLiteParameter("@Year", ntm.Year),
                new SQLiteParameter("@PublicationId", publicationId.Value),
                new SQLiteParameter("@Inforce", ntm.Inforce),
                new SQLiteParameter("@CancelledWeek", ntm.CancelledWeek ?? (object) DBNull.Value),
                new SQLiteParameter("@CancelledYear", ntm.CancelledYear ?? (object) DBNull.Value),
                new SQLiteParameter("@NtmCorrectionType", GetNtmTypeFromString(ntm.Type)));

            // The new row's id is read back by publication, notice, week and year so the graphic
            // rows can reference it; First throws if no row matches.
            var ntmId = DatabaseConnectionManager.Entities.Database
                .SqlQuery<long>(
                    "select id from NtmCorrection where publicationId = @publicationId and notice = @notice and week = @week and year = @year",
                    new SQLiteParameter("@Notice", ntm.Number),
                    new SQLiteParameter("@Week", ntm.Week),
                    new SQLiteParameter("@Year", ntm.Year),
                    new SQLiteParameter("@PublicationId", publicationId.Value)).First();

            // One NtmCorrectionGraphic row is written per graphic, each linked to the id just
            // read.
            foreach (var ntmGraphic in ntm.NtmGraphics)
            {
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    @"INSERT INTO [NtmCorrectionGraphic]([NtmCorrectionId],[Type],[Url])
                            VALUES(@NtmCorrectionId,@Type,@url)",
                    new SQLiteParameter("@NtmCorrectionId", ntmId),
                    new SQLiteParameter("@Type", ntmGraphic.GraphicType),
                    new SQLiteParameter("@url", ntmGraphic.Url));
            }
        }

        /// <summary>
        /// Matches the text against enum member names with case-sensitive ==; a null or unknown
        /// name such as "x" yields 0.
        /// </summary>
        private int GetNtmTypeFromString(string type)
        {
            foreach (NtmCorrectionType ntmType in Enum.GetValues(typeof(NtmCorrectionType)))
            {
                if (type == ntmType.ToString())
                {
                    return (int)ntmType;
                }
            }

            return 0;
        }

        /// <summary>
        /// Target row of the SqlQuery in GetCurrentNotices; its property names match the column
        /// aliases HashKey, NoticeId and Inforce, so each result row maps onto it.
        /// </summary>
        struct NoticeHelper
        {
            public string HashKey { get; set; }

            public long NoticeId { get; set; }

            public bool Inforce { get; set; }
        }
    }
}
