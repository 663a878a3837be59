/*
 * Entity Framework Core context for the tmsnow schema. It exposes connections, requirements, test
 * cases, test executions and test case logs, and registers background task storage. It implements
 * IConnectorDbContext for ServiceNowConnectionEntity.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence;

public class ServiceNowConnectorDbContext : DbContextBase, IConnectorDbContext<ServiceNowConnectionEntity>
{
    public ServiceNowConnectorDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options)
        : base(contextPropertiesProvider, options)
    { }

    public DbSet<ServiceNowConnectionEntity> Connections { get; set; }

    public DbSet<ServiceNowRequirementEntity> Requirements { get; set; }

    public DbSet<ServiceNowTestCaseEntity> TestCases { get; set; }

    public DbSet<ServiceNowTestExecutionEntity> TestExecutions { get; set; }

    public DbSet<ServiceNowTestCaseLogEntity> TestCaseLogs { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Called first so the settings below override the base mapping rather than being
        // overwritten by it.
        base.OnModelCreating(modelBuilder);
        // Applies tmsnow to every entity not given another schema, matching the schema the
        // migrations create.
        modelBuilder.HasDefaultSchema("tmsnow");

        // With a SQL default, EF Core treats Id as generated on add. An entity left at Guid.Empty
        // is inserted without an Id, and the database value is read back.
        modelBuilder.Entity<ServiceNowTestExecutionEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<ServiceNowTestCaseLogEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<ServiceNowRequirementEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<ServiceNowTestCaseEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");


        modelBuilder.ConfigureBackgroundTasks<ServiceNowBackgroundTask>("BackgroundTasks", "tmsnow");
    }
}
