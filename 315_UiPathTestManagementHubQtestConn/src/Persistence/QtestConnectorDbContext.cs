/*
 * Entity Framework Core context for the connector, exposing sets for connections, requirements,
 * test cases, test executions and test case logs. It maps them into the tmqtest schema, gives
 * three entities a database-generated Id, and adds the scheduler's background-task mapping. Its
 * schema and table names must stay in step with the FluentMigrator migrations, which create the
 * tables.
 */
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence;

public class QtestConnectorDbContext : DbContextBase, IConnectorDbContext<QtestConnectionEntity>
{
    public QtestConnectorDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
    {
    }

    public DbSet<QtestConnectionEntity> Connections { get; set; }
    public DbSet<QtestRequirementEntity> Requirements { get; set; }
    public DbSet<QtestTestCaseEntity> TestCases { get; set; }
    public DbSet<QtestTestExecutionEntity> TestExecutions { get; set; }

    public DbSet<QtestTestCaseLogEntity> TestCaseLogs { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The base configuration runs first, so the settings below can override anything it set on
        // the same entities.
        base.OnModelCreating(modelBuilder);

        // Any table without an explicit schema is mapped into tmqtest, which matches where the
        // migrations create the tables.
        modelBuilder.HasDefaultSchema("tmqtest");

        // SQL Server computes these Ids on insert. Because EF treats a property with a default SQL
        // value as generated on add, an entity left with an empty Guid gets its Id from the
        // database.
        modelBuilder.Entity<QtestTestExecutionEntity>().Property(p => p.Id).HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<QtestRequirementEntity>().Property(p => p.Id).HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<QtestTestCaseEntity>().Property(p => p.Id).HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        // The table and schema must match the BackgroundTasks migrations.
        modelBuilder.ConfigureBackgroundTasks<QtestBackgroundTask>("BackgroundTasks", "tmqtest");
    }
}
