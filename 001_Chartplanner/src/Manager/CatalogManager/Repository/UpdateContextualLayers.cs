/*
 * Synchronises the ContextualLayer and ContextualLayerPart tables with an incoming array of domain
 * layers, matched by Guid. Update loads a Guid-keyed snapshot of the stored layers and their
 * parts, then runs three passes in a fixed order: change the layers that already exist, insert the
 * ones that do not, and delete the ones flagged IsWithdrawn. Each pass applies the same three-way
 * split to a layer's parts. Edits to existing rows go through the tracked Entity Framework
 * context. Inserts and deletes run as raw SQL on the same connection. An optional progress
 * reporter gets a message and a percentage for each pass.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Chartplanner.BackgroundTasks;
using Chartplanner.Manager.CatalogManager.DomainEntities;
using Chartplanner.Manager.DatabaseManager;
using ContextualLayer = Chartplanner.DbModel.ContextualLayer;

namespace Chartplanner.Manager.CatalogManager.Repository
{
    /// <summary>
    /// Holds no state of its own; every read and write goes through the shared
    /// DatabaseConnectionManager.Entities context.
    /// </summary>
    public class UpdateContextualLayers : IUpdateContextualLayers
    {
        /// <summary>
        /// A null or empty array returns at once, so neither the database nor the reporter is
        /// touched; progressReporter may be null throughout.
        /// </summary>
        public void Update(DomainEntities.ContextualLayer[] contextualLayers, IProgressReader progressReporter = null)
        {
            if (contextualLayers == null || contextualLayers.Length == 0)
            {
                return;
            }

            // Parts are eagerly included so the part passes can compare against
            // dbLayer.ContextualLayerPart in memory; ToDictionary throws if two stored layers
            // share a Guid.
            var listOfCurrentDbLayers = DatabaseConnectionManager.Entities.ContextualLayer
                .Include("ContextualLayerPart")
                .ToDictionary(x => x.Guid, x => x);

            // Runs first because it ends with SaveChanges, which flushes the tracked edits before
            // the raw SQL inserts and deletes below.
            UpdateExistingLayers(contextualLayers, progressReporter, listOfCurrentDbLayers);

            // Takes the same snapshot from before any insert, so the Guids it treats as new are
            // exactly those missing when Update started.
            InsertMissingLayers(contextualLayers, progressReporter, listOfCurrentDbLayers);

            // Needs no snapshot: deleting a Guid that is not stored affects zero rows, and
            // withdrawn layers were skipped by both earlier passes.
            RemoveWithdrawnLayers(contextualLayers, progressReporter);

            if (progressReporter != null)
            {
                progressReporter.SetMessage("Saving changes to the database");
            }
            DatabaseConnectionManager.Entities.SaveChanges();
            // The context is reset after the final save, since rows added or removed by raw SQL
            // are not reflected in the entities it already tracks.
            DatabaseConnectionManager.ResetEntities();
        }

        private void UpdateExistingLayers(DomainEntities.ContextualLayer[] contextualLayers, IProgressReader progressReporter, Dictionary<string, ContextualLayer> currentDbListOfLayers)
        {
            if (progressReporter != null)
            {
                progressReporter.SetMessage("Updating existing contextual layers");
            }
            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            var count = 0;
            // Withdrawn layers are left to RemoveWithdrawnLayers even when stored, so a withdrawn
            // stored layer is never updated first.
            foreach (var contextualLayer in contextualLayers
                .Where(x => !x.IsWithdrawn)
                .Where(x => currentDbListOfLayers.ContainsKey(x.Guid)))
            {
                // Always finds a row, because the filter above kept only Guids present in the
                // snapshot loaded from this table.
                var layer = DatabaseConnectionManager.Entities.ContextualLayer.FirstOrDefault(p => p.Guid == contextualLayer.Guid);

                UpdateLayer(contextualLayer, layer);
                UpdateLayerParts(contextualLayer, layer);

                if (progressReporter != null)
                {
                    // The divisor is the number of stored layers, not matched ones; with 4 stored
                    // and 2 matched, progress reads 25, then 50. The divisor is non-zero whenever
                    // the loop body runs.
                    progressReporter.SetPercentageCompleted((100 * ++count) / currentDbListOfLayers.Count);
                }
            }

            DatabaseConnectionManager.Entities.SaveChanges();
        }

        private void InsertMissingLayers(DomainEntities.ContextualLayer[] contextualLayers, IProgressReader progressReporter, Dictionary<string, ContextualLayer> currentDbListOfLayers)
        {
            if (progressReporter != null)
            {
                progressReporter.SetMessage("Adding new contextual layers");
            }
            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            var count = 0;
            var newLayers = contextualLayers
                .Where(x => !x.IsWithdrawn)
                .Where(x => !currentDbListOfLayers.ContainsKey(x.Guid))
                .ToList();
            foreach (var layer in newLayers)
            {
                InsertLayer(layer);

                // The raw insert leaves no tracked entity holding the new key, so the id is read
                // back by Guid to link the parts; First throws if no row is returned.
                var layerId = DatabaseConnectionManager.Entities.Database.SqlQuery<long>("select id from ContextualLayer where guid = @guid", new SQLiteParameter("Guid", layer.Guid)).First();

                var layerParts = layer.ContextualLayerParts;
                // A new layer with no part list is inserted on its own.
                if (layerParts != null)
                {
                    foreach (var layerPart in layerParts)
                    {
                        InsertLayerPart(layerId, layerPart);
                    }
                }

                if (progressReporter != null)
                {
                    progressReporter.SetPercentageCompleted((100 * ++count) / newLayers.Count);
                }
            }
        }

        private static void RemoveWithdrawnLayers(DomainEntities.ContextualLayer[] contextualLayers, IProgressReader progressReporter)
        {
            if (progressReporter != null)
            {
                progressReporter.SetMessage("Removing withdrawn contextual layers");
            }
            if (progressReporter != null)
            {
                progressReporter.SetPercentageCompleted(0);
            }

            var count = 0;
            // With an empty list the loop never runs, so the division below cannot hit zero.
            var removeLayers = contextualLayers.Where(p => p.IsWithdrawn).ToList();
            foreach (var contextual in removeLayers)
            {
                // Parts are deleted before their layer so no part row is left pointing at a
                // removed layer id.
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand("delete from ContextualLayerPart where ContextualLayerId in (select id from ContextualLayer where guid = @guid)",
                   new SQLiteParameter("@guid", contextual.Guid));

                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand("delete from ContextualLayer where guid = @guid",
                   new SQLiteParameter("@guid", contextual.Guid));

                if (progressReporter != null)
                {
                    progressReporter.SetPercentageCompleted((100 * ++count) / removeLayers.Count);
                }
            }
        }

        private void UpdateLayerParts(DomainEntities.ContextualLayer contextualLayer, ContextualLayer dbLayer)
        {
            // A null part list leaves every stored part of this layer as it is; an empty list also
            // changes nothing, since all three passes find nothing to do.
            if (contextualLayer.ContextualLayerParts == null)
            {
                return;
            }

            UpdateExistingLayerParts(contextualLayer, dbLayer);

            InsertMissingLayerParts(contextualLayer, dbLayer);

            RemoveWithdrawnLayerParts(contextualLayer);
        }

        private static void UpdateExistingLayerParts(DomainEntities.ContextualLayer contextualLayer,
            ContextualLayer dbLayer)
        {
            // Only parts that are not withdrawn and are already among the layer's loaded parts are
            // updated; the rest fall to the insert or delete passes.
            foreach (
                var part in contextualLayer.ContextualLayerParts.Where(x => !x.IsWithdrawn).Where(
                    x => dbLayer.ContextualLayerPart.Any(q => q.Guid == x.Guid)))
            {
                var dbPart = dbLayer.ContextualLayerPart.FirstOrDefault(p => p.Guid == part.Guid);

                UpdateLayerPart(part, dbPart);
            }
        }

        private static void InsertMissingLayerParts(DomainEntities.ContextualLayer contextualLayer,
            ContextualLayer dbLayer)
        {
            foreach (var part in contextualLayer.ContextualLayerParts.Where(x => !x.IsWithdrawn)
                .Where(x => !dbLayer.ContextualLayerPart.Any(q => q.Guid == x.Guid)))
            {
                // Uses the tracked layer's Id, which exists because this runs only for layers
                // already stored.
                InsertLayerPart(dbLayer.Id, part);
            }
        }

        private static void RemoveWithdrawnLayerParts(DomainEntities.ContextualLayer contextualLayer)
        {
            // The delete matches on the part Guid alone, without restricting it to this layer's
            // id.
            foreach (var part in contextualLayer.ContextualLayerParts.Where(p => p.IsWithdrawn))
            {
                DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand("delete from ContextualLayerPart where Guid = @guid",
                    new SQLiteParameter("@guid", part.Guid));
            }
        }

        private static void UpdateLayer(DomainEntities.ContextualLayer contextualLayer, ContextualLayer dbLayer)
        {
            // The eight fields are copied only when at least one of them differs, so an unchanged
            // layer gets no property assignments.
            if (dbLayer.AuditDate != contextualLayer.AuditDate
                || dbLayer.Description != contextualLayer.Description
                || dbLayer.LayerLevel != contextualLayer.LayerLevel
                || dbLayer.MenuColor != contextualLayer.MenuColor
                || dbLayer.Name != contextualLayer.Name
                || dbLayer.ReportHeader != contextualLayer.ReportHeader
                || dbLayer.ShowOnGlobe != contextualLayer.ShowOnGlobe
                || dbLayer.UseInRouteReport != contextualLayer.UseInRouteReport)
            {
                dbLayer.AuditDate = contextualLayer.AuditDate;
                dbLayer.Description = contextualLayer.Description;
                dbLayer.LayerLevel = contextualLayer.LayerLevel;
                dbLayer.MenuColor = contextualLayer.MenuColor;
                dbLayer.Name = contextualLayer.Name;
                dbLayer.ReportHeader = contextualLayer.ReportHeader;
                dbLayer.ShowOnGlobe = contextualLayer.ShowOnGlobe;
                dbLayer.UseInRouteReport = contextualLayer.UseInRouteReport;
            }
        }
        private static void UpdateLayerPart(ContextualLayerPart layerPart, DbModel.ContextualLayerPart dbLayerPart)
        {
            // The nine part fields follow the same rule as UpdateLayer: copy all of them only if
            // any one differs.
            if (dbLayerPart.AuditDate != layerPart.AuditDate
                || dbLayerPart.Coverage != layerPart.Coverage
                || dbLayerPart.Description != layerPart.Description
                || dbLayerPart.MapColor != layerPart.MapColor
                || dbLayerPart.Name != layerPart.Name
                || dbLayerPart.ReportReplaceblePart != layerPart.ReportReplaceblePart
                || dbLayerPart.ReportText != layerPart.ReportText
                || dbLayerPart.ValidFrom != layerPart.ValidFrom
                || dbLayerPart.ValidUntil != layerPart.ValidUntil)
            {
                dbLayerPart.AuditDate = layerPart.AuditDate;
                dbLayerPart.Coverage = layerPart.Coverage;
                dbLayerPart.Description = layerPart.Description;
                dbLayerPart.MapColor = layerPart.MapColor;
                dbLayerPart.Name = layerPart.Name;
                dbLayerPart.ReportReplaceblePart = layerPart.ReportReplaceblePart;
                dbLayerPart.ReportText = layerPart.ReportText;
                dbLayerPart.ValidFrom = layerPart.ValidFrom;
                dbLayerPart.ValidUntil = layerPart.ValidUntil;
            }
        }

        private static void InsertLayer(DomainEntities.ContextualLayer contextualLayer)
        {
            // The column list and VALUES placeholders must stay aligned, while the SQLiteParameter
            // objects bind by name, so their order does not matter.
            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand("INSERT INTO [ContextualLayer]" +
                                                                          @"
                ([Guid],[Name],[Description],[MenuColor],[LayerLevel],[UseInRouteReport],[ShowOnGlobe],[ReportHeader],[AuditDate])
                VALUES(@Guid,@Name,@Description,@MenuColor,@LayerLevel,@UseInRouteReport,@ShowOnGlobe,@ReportHeader,@AuditDate);",
                new SQLiteParameter("Guid", contextualLayer.Guid),
                new SQLiteParameter("Name", contextualLayer.Name),
                new SQLiteParameter("Description", contextualLayer.Description),
                new SQLiteParameter("MenuColor", contextualLayer.MenuColor),
                new SQLiteParameter("LayerLevel", contextualLayer.LayerLevel),
                new SQLiteParameter("UseInRouteReport", contextualLayer.UseInRouteReport),
                new SQLiteParameter("ShowOnGlobe", contextualLayer.ShowOnGlobe),
                new SQLiteParameter("ReportHeader", contextualLayer.ReportHeader ?? (object)System.DBNull.Value),
                new SQLiteParameter("AuditDate", contextualLayer.AuditDate)
                );
        }

        private static void InsertLayerPart(long layerId, ContextualLayerPart contextualLayerPart)
        {
            // Supplies ContextualLayerId explicitly because the part is written by raw SQL rather
            // than attached to a tracked layer; ReportReplaceblePart is passed last, which is fine
            // because parameters bind by name.
            DatabaseConnectionManager.Entities.Database.ExecuteSqlCommand("INSERT INTO [ContextualLayerPart]" +
                                                                          @"
                ([ContextualLayerId],[Guid],[Name],[Description],[ValidFrom],[ValidUntil],[Coverage],[MapColor],[ReportReplaceblePart],[ReportText],[AuditDate])
                VALUES(@ContextualLayerId,@Guid,@Name,@Description,@ValidFrom,@ValidUntil,@Coverage,@MapColor,@ReportReplaceblePart,@ReportText,@AuditDate);",
                new SQLiteParameter("ContextualLayerId", layerId),
                new SQLiteParameter("Guid", contextualLayerPart.Guid),
                new SQLiteParameter("Name", contextualLayerPart.Name),
                new SQLiteParameter("Description", contextualLayerPart.Description),
                new SQLiteParameter("ValidFrom", contextualLayerPart.ValidFrom),
                new SQLiteParameter("ValidUntil", contextualLayerPart.ValidUntil),
                new SQLiteParameter("Coverage", contextualLayerPart.Coverage),
                new SQLiteParameter("MapColor", contextualLayerPart.MapColor),
                new SQLiteParameter("ReportText", contextualLayerPart.ReportText),
                new SQLiteParameter("AuditDate", contextualLayerPart.AuditDate),
                new SQLiteParameter("ReportReplaceblePart", contextualLayerPart.ReportReplaceblePart)
                );
        }


    }
}
