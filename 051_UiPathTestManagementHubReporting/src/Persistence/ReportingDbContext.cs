using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.Common.Database;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;
using UiPath.TestManagementHub.Reporting.Persistence.Migrations;

namespace UiPath.TestManagementHub.Reporting.Persistence
{
    /// <summary>
    /// Results context; ExecutionResults backs ResultWriter, and InsightsRequests lives in the same
    /// context, so both share its options and context properties.
    /// </summary>
    public class ReportingDbContext : DbContextBase
    {
        public ReportingDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
        {
        }

        public DbSet<ExecutionResultEntity> ExecutionResults { get; set; }
        public DbSet<InsightsRequestEntity> InsightsRequests { get; set; }

        /// <summary>
        /// The reporting tables live in the tmrep schema, and the request options are kept as JSON
        /// text in their one column, as the migrations create them.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema(MigrationConfig.SCHEMA);
            modelBuilder.Entity<InsightsRequestEntity>()
                .Property(e => e.RequestOptions)
                .HasConversion(o => JsonConvert.SerializeObject(o), s => JsonConvert.DeserializeObject<InsightsRequestOptions>(s));
            base.OnModelCreating(modelBuilder);
        }
    }
}
