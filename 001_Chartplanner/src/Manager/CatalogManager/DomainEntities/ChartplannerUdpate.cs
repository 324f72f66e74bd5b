/*
 * Plain data classes for a catalog update package, with ChartplannerUpdates as the root. It holds
 * the covered date span and arrays of publications, contextual layers, WMS layers and notices to
 * mariners, plus the latest application version and third-party software versions. Each
 * ContextualLayer holds its ContextualLayerPart items and each Ntm holds its NtmGraphic items, so
 * the shape is a shallow tree. The classes carry no logic or validation, and their arrays and
 * strings stay null unless set.
 */
using System;

namespace Chartplanner.Manager.CatalogManager.DomainEntities
{
    public class ThirdPartySwVersion
    {
        public string Software { get; set; }
        /// <summary>
        /// System.Version, so comparisons use its numeric components rather than string order.
        /// </summary>
        public Version Version { get; set; }
    }

    public class ChartplannerUpdates
    {
        public DateTime FromDate { get; set; }
        public DateTime TillDate { get; set; }
        public Publication[] Publications { get; set; }
        public ContextualLayer[] ContextualLayers { get; set; }
        public WmsLayer[] WmsLayers { get; set; }
        public Ntm[] Ntms { get; set; }
        public string EncType { get; set; }
        public Version LatestChartplannerVersion { get; set; }
        public bool FullCatalog { get; set; }

        public ThirdPartySwVersion[] ThirdpartySwVersions { get; set; }
    }

    public class ContextualLayer
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public string Description { get; set; }
        public string MenuColor { get; set; }
        public int LayerLevel { get; set; }
        public Boolean UseInRouteReport { get; set; }
        public Boolean ShowOnGlobe { get; set; }
        public string ReportHeader { get; set; }
        public DateTime AuditDate { get; set; }
        public ContextualLayerPart[] ContextualLayerParts { get; set; }
        public Boolean IsWithdrawn { get; set; }
    }

    public class ContextualLayerPart
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Both bounds are non-nullable DateTime, so an unset bound is DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime ValidFrom { get; set; }
        public DateTime ValidUntil { get; set; }
        public string MapColor { get; set; }
        public string ReportReplaceblePart { get; set; }
        public string ReportText { get; set; }
        public Byte[] Coverage { get; set; }
        public Boolean IsWithdrawn { get; set; }
        public DateTime AuditDate { get; set; }
    }

    public class Ntm
    {
        public Boolean IsBlocked { get; set; }
        public string Number { get; set; }
        public int Week { get; set; }
        public int Year { get; set; }
        /// <summary>
        /// Nullable, unlike Week and Year, so a notice can carry no cancellation week and year at
        /// all.
        /// </summary>
        public int? CancelledWeek { get; set; }
        public int? CancelledYear { get; set; }
        public Boolean Inforce { get; set; }
        public string Type { get; set; }
        public string Publication { get; set; }
        public NtmGraphic[] NtmGraphics { get; set; }
        public DateTime AuditDate { get; set; }
    }

    public class NtmGraphic
    {
        public string Url { get; set; }
        public string GraphicType { get; set; }
    }

    public class Part
    {
        public string ID { get; set; }
        public string Edition { get; set; }
        public string Description { get; set; }
        public string ScaleOrUsageBand { get; set; }
        public string Layer { get; set; }
        public Byte[] Coverage { get; set; }
        public Boolean IsBlocked { get; set; }
    }
}
