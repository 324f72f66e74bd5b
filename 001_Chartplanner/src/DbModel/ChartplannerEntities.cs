/*
 * An Entity Framework context over a SQLite connection made from the given connection string, with
 * provider setup taken from SQLiteDbConfiguration. The model is built on first use through
 * OnModelCreating, which changes only table naming and one join table. The nine DbSet properties
 * give queries over the catalog tables.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;
using Chartplanner.DbModel.SQLite;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// The catalog database Chartplanner.sqlite. The tables exist already (the shipped seed and the
    /// migrations make them), so no initializer runs; table names are the singular class names.
    /// </summary>
    [DbConfigurationType(typeof(SQLiteDbConfiguration))]
    public class ChartplannerEntities : DbContext
    {
        static ChartplannerEntities()
        {
            // Set in the static constructor, so it is in place before any instance touches the
            // database; EF then neither checks nor creates the schema.
            System.Data.Entity.Database.SetInitializer<ChartplannerEntities>(null);
        }

        /// <summary>
        /// Each instance opens its own connection, and disposing the context also disposes that
        /// connection.
        /// </summary>
        public ChartplannerEntities(string connectionString)
            : base(new SQLiteConnection(connectionString), contextOwnsConnection: true)
        {
        }

        public virtual DbSet<Publication> Publication { get; set; }
        public virtual DbSet<Part> Part { get; set; }
        public virtual DbSet<NtmCorrection> NtmCorrection { get; set; }
        public virtual DbSet<NtmOutfit> NtmOutfit { get; set; }
        public virtual DbSet<ContextualLayer> ContextualLayer { get; set; }
        public virtual DbSet<WmsLayer> WmsLayer { get; set; }
        public virtual DbSet<CpSettings> CpSettings { get; set; }
        public virtual DbSet<TSS> TSS { get; set; }
        public virtual DbSet<Port> Port { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // Publications of an outfit are stored in the join table NtmOutfitItem. The left key
            // is NtmOutfitId because the mapping starts from NtmOutfit.
            modelBuilder.Entity<NtmOutfit>()
                .HasMany(o => o.Publication)
                .WithMany(p => p.NtmOutfit)
                .Map(m => m.ToTable("NtmOutfitItem").MapLeftKey("NtmOutfitId").MapRightKey("PublicationId"));
        }
    }
}
