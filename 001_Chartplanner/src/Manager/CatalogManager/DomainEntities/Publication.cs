/*
 * Plain data holder for one catalog publication: an empty constructor and public get/set
 * properties with no validation, so strings and arrays stay null until a caller sets them.
 */
using System;

namespace Chartplanner.Manager.CatalogManager.DomainEntities
{
    public class Publication
    {
        public Publication()
        { }

        public bool IsBlocked { get; set; }

        public string Number { get; set; }

        public string Type { get; set; }

        public string Edition { get; set; }

        public string Description { get; set; }

        public string ScaleOrUsageBand { get; set; }

        public string Layer { get; set; }

        public byte[] Coverage { get; set; }

        public DateTime AuditDate { get; set; }

        public bool Cancelled { get; set; }

        public Part[] Parts { get; set; }

        public string[] PublicationReplacedBy { get; set; }
    }
}
