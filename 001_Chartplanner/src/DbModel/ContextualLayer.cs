/*
 * Entity classes for a catalog layer and its areas. A ContextualLayerPart row belongs to its layer
 * through ContextualLayerId, the name EF's convention takes as the foreign key to ContextualLayer.
 */
using System;
using System.Collections.Generic;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// A map layer of areas (e.g. emission control areas) from the catalog, with its parts.
    /// </summary>
    public class ContextualLayer
    {
        public ContextualLayer()
        {
            // Set up front so that parts can be added to a new layer without a null check. A
            // HashSet holds each part object at most once.
            ContextualLayerPart = new HashSet<ContextualLayerPart>();
        }

        public long Id { get; set; }

        public string Guid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string MenuColor { get; set; }

        public int LayerLevel { get; set; }

        public bool UseInRouteReport { get; set; }

        public bool ShowOnGlobe { get; set; }

        public string ReportHeader { get; set; }

        public DateTime AuditDate { get; set; }

        public virtual ICollection<ContextualLayerPart> ContextualLayerPart { get; set; }
    }

    /// <summary>
    /// One area of a layer, with its own validity period, map colour and report text.
    /// </summary>
    public class ContextualLayerPart
    {
        public long Id { get; set; }

        public long ContextualLayerId { get; set; }

        public string Guid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidUntil { get; set; }

        public byte[] Coverage { get; set; }

        public string MapColor { get; set; }

        public string ReportReplaceblePart { get; set; }

        public string ReportText { get; set; }

        public DateTime AuditDate { get; set; }
    }
}
