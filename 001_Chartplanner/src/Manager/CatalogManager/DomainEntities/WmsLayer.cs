/*
 * Data holder for one WMS layer from a catalog update; UpdateWmsLayers matches it to stored rows
 * by Guid, copies every other field except IsWithdrawn, and deletes the row when IsWithdrawn is
 * true.
 */
using System;

namespace Chartplanner.Manager.CatalogManager.DomainEntities
{
    public class WmsLayer
    {
        public string Name { get; set; }

        public string Guid { get; set; }

        public string Description { get; set; }

        public string MenuColor { get; set; }

        public int LayerLevel { get; set; }

        public DateTime AuditDate { get; set; }

        public bool IsWithdrawn { get; set; }

        public int MaxZoomLevel { get; set; }

        public int MaxSimultaneausDownloads { get; set; }

        public string Url { get; set; }

        public double BboxMaxS { get; set; }

        public double BboxMaxN { get; set; }

        public double BboxMaxE { get; set; }

        public double BboxMaxW { get; set; }
    }
}
