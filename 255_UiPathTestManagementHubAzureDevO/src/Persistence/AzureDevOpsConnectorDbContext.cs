/*
 * Maps the connector's connections, requirements and test cases to Entity Framework Core sets and
 * builds their model under the tmazdevops schema, which is the schema the FluentMigrator
 * migrations create. OnModelCreating first lets the base context apply its own configuration. It
 * then sets the default schema, gives two entities database-generated keys, and registers the
 * background-task tables.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence
{
    public class AzureDevOpsConnectorDbContext : DbContextBase, IConnectorDbContext<AzureDevOpsConnectionEntity>
    {
        public AzureDevOpsConnectorDbContext(
            IContextPropertiesProvider contextPropertiesProvider, 
            DbContextOptions options)
            : base(contextPropertiesProvider, options) { }

        public DbSet<AzureDevOpsConnectionEntity> Connections { get; set; }

        public DbSet<AzureDevOpsRequirementEntity> Requirements { get; set; }

        public DbSet<AzureDevOpsTestCaseEntity> TestCases { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // Every entity without an explicit schema maps into tmazdevops, so this name must
            // match the migrations' schema or queries will address tables that do not exist.
            modelBuilder.HasDefaultSchema("tmazdevops");

            // When an insert leaves Id unset, requirement and test case keys come from the
            // database through FastGuidSeq; Connections gets no such key configuration here.
            modelBuilder.Entity<AzureDevOpsRequirementEntity>()
                .Property(p => p.Id)
                .HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

            modelBuilder.Entity<AzureDevOpsTestCaseEntity>()
                .Property(p => p.Id)
                .HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

            // Background tasks are stored in a table named BackgroundTasks within the same schema
            // as the connector's other entities.
            modelBuilder.ConfigureBackgroundTasks<AzureDevOpsBackgroundTask>("BackgroundTasks", "tmazdevops");
        }
    }
}
