/*
 * Plain data row for a WMS layer with identifiers, display text, a Url, an audit date, numeric
 * limits and four bounding values: BboxMaxS, BboxMaxN, BboxMaxE and BboxMaxW. It has no logic.
 */
using System;
using System.Windows;
using System.ComponentModel.DataAnnotations.Schema;
using Chartplanner.WpfUtils;

namespace Chartplanner.DbModel
{
    public class WmsLayer
    {
        public long Id { get; set; }

        public string Guid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string MenuColor { get; set; }

        public int LayerLevel { get; set; }

        public DateTime AuditDate { get; set; }
        public int MaxZoomLevel { get; set; }

        public int MaxSimultaneausDownloads { get; set; }

        public string Url { get; set; }

        public double BboxMaxS { get; set; }

        public double BboxMaxN { get; set; }

        public double BboxMaxE { get; set; }

        public double BboxMaxW { get; set; }
    }
}
