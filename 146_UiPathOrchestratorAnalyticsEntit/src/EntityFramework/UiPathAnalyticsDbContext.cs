using System.Data.Entity;
using Abp.EntityFramework;
using UiPath.Orchestrator.Analytics.Core.Model;

namespace UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework
{
    /// <summary>
    /// The reporting (Insights) database: the datasets of the analytics cubes and the ingestion
    /// markers that the analytics core keeps there. Its schema comes from migrations, so the
    /// context creates no database.
    /// </summary>
    public class UiPathAnalyticsDbContext : AbpDbContext
    {
        static UiPathAnalyticsDbContext() => Database.SetInitializer<UiPathAnalyticsDbContext>(null);

        public UiPathAnalyticsDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public virtual DbSet<UiAnalyticsDataset> AnalyticsDatasets { get; set; }

        public virtual DbSet<UiIngestionMarker> IngestionMarkers { get; set; }

        /// <summary>
        /// The datasets' table is the one the cubes' import queries join (Datasets).
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<UiAnalyticsDataset>().ToTable("Datasets");
        }

        public static UiPathAnalyticsDbContext Create(string connectionString) => new UiPathAnalyticsDbContext(connectionString);
    }
}
