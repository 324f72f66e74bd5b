using System.ComponentModel.DataAnnotations.Schema;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// One part (panel) of a publication, with its own edition and coverage.
    /// </summary>
    public class Part
    {
        public long Id { get; set; }

        [Column("Part")]
        public string PartName { get; set; }

        public string Edition { get; set; }

        public string Description { get; set; }

        public string ScaleOrUsageBand { get; set; }

        public string Layer { get; set; }

        public byte[] Coverage { get; set; }

        public long PublicationId { get; set; }

        public virtual Publication Publication { get; set; }
    }
}
