using System;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// The program's settings row; the table holds exactly one.
    /// </summary>
    public class CpSettings
    {
        public long Id { get; set; }

        /// <summary>
        /// The catalog supplier: "AVCS" or "Primar".
        /// </summary>
        public string EncType { get; set; }

        public DateTime? LastUpdate { get; set; }

        public int LastExecutedDatabaseMigration { get; set; }
    }
}
