/*
 * Synchronises the stored WmsLayer table with an incoming array in three passes. First, changed
 * fields of existing non-withdrawn layers are copied onto tracked entities and saved. Next,
 * non-withdrawn layers with unknown Guids are inserted with raw SQL. Last, every withdrawn layer
 * is deleted by Guid. Which pass a layer falls into depends on IsWithdrawn and on a snapshot of
 * stored Guids taken before any writes. Progress is reset to zero at the start of each pass, and
 * the entity context is reset once all writes are done.
 */
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;
using Chartplanner.Manager.DatabaseManager;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    public class UpdateWmsLayers : IUpdateWmsLayers
    {
        public void Update(WmsLayer[] wmsLayers, IProgressReader progressReporter = null)
        {
            // A null or empty array returns before any progress message, and nothing is written.
            if (wmsLayers == null || wmsLayers.Length == 0)
            {
                return;
            }

            if (progressReporter != null)
            {
                progressReporter.SetMessage("Updating existing Wms layers");
            }

            // The snapshot is taken once, so a layer inserted later in this call is never also
            // treated as existing; ToDictionary throws if two stored rows share a Guid.
            Dictionary<string, DbModel.WmsLayer> currentDbListOfLayers = DatabaseConnectionManager.Entities.WmsLayer
                .ToDictionary(p => p.Guid, p => p);

            // This is a deferred query, so each Count() call in the loop re-runs it over the input
            // array.
            var updatedWmsLayers = wmsLayers.Where(p => !p.IsWithdrawn && currentDbListOfLayers.ContainsKey(p.Guid));

            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            int counter = 0;
            foreach (var wmsLayer in updatedWmsLayers)
            {
                // The Guid was found in the snapshot, so a row is expected here.
                DbModel.WmsLayer wmsLayerFromDB = DatabaseConnectionManager.Entities.WmsLayer.FirstOrDefault(p => p.Guid == wmsLayer.Guid);

                // Guid and IsWithdrawn are not compared. When any of the twelve fields differs,
                // all twelve are copied, and the change stays pending until SaveChanges below.
                if (wmsLayerFromDB.AuditDate != wmsLayer.AuditDate ||
                    wmsLayerFromDB.Description != wmsLayer.Description ||
                    wmsLayerFromDB.LayerLevel != wmsLayer.LayerLevel ||
                    wmsLayerFromDB.MenuColor != wmsLayer.MenuColor ||
                    wmsLayerFromDB.Name != wmsLayer.Name ||
                    wmsLayerFromDB.MaxZoomLevel != wmsLayer.MaxZoomLevel ||
                    wmsLayerFromDB.MaxSimultaneausDownloads != wmsLayer.MaxSimultaneausDownloads ||
                    wmsLayerFromDB.Url != wmsLayer.Url ||
                    wmsLayerFromDB.BboxMaxS != wmsLayer.BboxMaxS ||
                    wmsLayerFromDB.BboxMaxN != wmsLayer.BboxMaxN ||
                    wmsLayerFromDB.BboxMaxE != wmsLayer.BboxMaxE ||
                    wmsLayerFromDB.BboxMaxW != wmsLayer.BboxMaxW
                    )
                {
                    wmsLayerFromDB.AuditDate = wmsLayer.AuditDate;
                    wmsLayerFromDB.Description = wmsLayer.Description;
                    wmsLayerFromDB.LayerLevel = wmsLayer.LayerLevel;
                    wmsLayerFromDB.MenuColor = wmsLayer.MenuColor;
                    wmsLayerFromDB.Name = wmsLayer.Name;
                    wmsLayerFromDB.MaxZoomLevel = wmsLayer.MaxZoomLevel;
                    wmsLayerFromDB.MaxSimultaneausDownloads = wmsLayer.MaxSimultaneausDownloads;
                    wmsLayerFromDB.Url = wmsLayer.Url;
                    wmsLayerFromDB.BboxMaxS = wmsLayer.BboxMaxS;
                    wmsLayerFromDB.BboxMaxN = wmsLayer.BboxMaxN;
                    wmsLayerFromDB.BboxMaxE = wmsLayer.BboxMaxE;
                    wmsLayerFromDB.BboxMaxW = wmsLayer.BboxMaxW;
                }

                if (progressReporter != null)
                {
                    // Integer division: with 3 layers the reports are 33, 66 and 100.
                    progressReporter.SetPercentageCompleted(100 * (++counter) / updatedWmsLayers.Count());
                }
            }

            // Commits the field updates before the raw-SQL inserts and deletes run.
            DatabaseConnectionManager.Entities.SaveChanges();

            // These are layers absent from the snapshot; two incoming entries with the same new
            // Guid each produce an INSERT.
            var newWmsLayers = wmsLayers.Where(p => !p.IsWithdrawn && !currentDbListOfLayers.ContainsKey(p.Guid));

            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            counter = 0;
            foreach (var wmsLayer in newWmsLayers)
            {
                SQLiteParameter[] _params = new SQLiteParameter[] {
                    new SQLiteParameter("AuditDate", wmsLayer.AuditDate),
                    new SQLiteParameter("Guid", wmsLayer.Guid),
                    new SQLiteParameter("Name", wmsLayer.Name),
                    new SQLiteParameter("Description", wmsLayer.Description),
                    new SQLiteParameter("MenuColor", wmsLayer.MenuColor),
                    new SQLiteParameter("LayerLevel", wmsLayer.LayerLevel),
                    new SQLiteParameter("MaxZoomLevel", wmsLayer.MaxZoomLevel),
                    new SQLiteParameter("MaxSimultaneausDownloads", wmsLayer.MaxSimultaneausDownloads),
                    new SQLiteParameter("Url", wmsLayer.Url),
                    new SQLiteParameter("BboxMaxS", wmsLayer.BboxMaxS),
                    new SQLiteParameter("BboxMaxN", wmsLayer.BboxMaxN),
                    new SQLiteParameter("BboxMaxE", wmsLayer.BboxMaxE),
                    new SQLiteParameter("BboxMaxW", wmsLayer.BboxMaxW)
                };

                // Runs directly against the database rather than through tracked entities, so it
                // needs no SaveChanges.
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(@"INSERT INTO [WmsLayer]
                    ([AuditDate],[Guid],[Name],[Description],[MenuColor],[LayerLevel],[MaxZoomLevel],[MaxSimultaneausDownloads],[Url],[BboxMaxS],[BboxMaxN],[BboxMaxE],[BboxMaxW])
                        VALUES(@AuditDate,@Guid,@Name,@Description,@MenuColor,@LayerLevel,@MaxZoomLevel,@MaxSimultaneausDownloads,@Url,@BboxMaxS,@BboxMaxN,@BboxMaxE,@BboxMaxW);",
                    _params);

                if (progressReporter != null)
                {
                    progressReporter.SetPercentageCompleted(100 * (++counter) / newWmsLayers.Count());
                }
            }

            // Withdrawn layers are deleted whether or not they were in the snapshot; an unknown
            // Guid simply deletes no rows.
            var withdrawnWmsLayers = wmsLayers.Where(p => p.IsWithdrawn);

            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            counter = 0;
            foreach (var wmsLayer in withdrawnWmsLayers)
            {
                // SQLite table names are case-insensitive, so wmsLayer names the same table as
                // [WmsLayer] above.
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand(
                    "delete from wmsLayer where guid = @guid",
                    new SQLiteParameter("@guid", wmsLayer.Guid));

                if (progressReporter != null)
                {
                    progressReporter.SetPercentageCompleted(100 * (++counter) / withdrawnWmsLayers.Count());
                }
            }

            DatabaseConnectionManager.Entities.SaveChanges();

            // Called last, after both SaveChanges calls and all raw-SQL writes.
            DatabaseConnectionManager.ResetEntities();
        }
    }
}
