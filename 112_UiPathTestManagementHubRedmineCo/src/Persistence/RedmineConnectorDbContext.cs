/*
 * Entity Framework context for the connector that exposes connections and requirements and maps
 * them, together with the scheduler's background tasks, onto the tmredmine schema that the
 * migrations create.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.Domain;

namespace UiPath.TestManagementHub.Redmine.Connector.Persistence;
public class RedmineConnectorDbContext: DbContextBase, IConnectorDbContext<RedmineConnectionEntity>
{
    public RedmineConnectorDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(
        contextPropertiesProvider, options)
    {}

        public DbSet<RedmineConnectionEntity> Connections { get; set; }
        public DbSet<RedmineRequirementEntity> Requirements { get; set; }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {

            // Base configuration runs first, so the Redmine-specific settings below are applied on
            // top of it.
            base.OnModelCreating(modelBuilder);
            modelBuilder.HasDefaultSchema("tmredmine");
            // The database generates requirement ids through dbo.FastGuidSeq, so inserts leave Id
            // unset and Entity Framework reads the stored value back.
            modelBuilder.Entity<RedmineRequirementEntity>().Property(p => p.Id).HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
            modelBuilder.ConfigureBackgroundTasks<RedmineBackgroundTask>("BackgroundTasks", "tmredmine");
        }
}
