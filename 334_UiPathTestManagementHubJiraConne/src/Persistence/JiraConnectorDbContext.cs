/*
 * Maps the Jira connector's entities to tables in the "tmjira" default schema with EF Core. Enum
 * properties are stored as integer columns. Id values on most tables are generated in the database
 * through a SQL default expression. The background-task table is registered in the same schema,
 * and the base context's configuration is applied before any of this context's own mappings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence;

public class JiraConnectorDbContext : DbContextBase, IConnectorDbContext<JiraConnectionEntity>
{
    /// <summary>
    /// Database-side default for the Id columns below: on insert, EF Core omits a property that
    /// still holds its CLR default and lets the database supply this expression instead.
    /// </summary>
    private const string FastNewIdSql = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";

    public JiraConnectorDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) :
        base(contextPropertiesProvider, options)
    {
    }

    public DbSet<JiraConnectionEntity> Connections { get; set; }
    public DbSet<JiraRequirementEntity> Requirements { get; set; }
    public DbSet<JiraDefectEntity> Defects { get; set; }
    public DbSet<JiraDefectRequirementEntity> DefectRequirements { get; set; }
    public DbSet<JiraConnectionSecretEntity> ConnectionSecrets { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        // Every mapped table without an explicit schema, including those configured in the base
        // call above, lands in "tmjira".
        modelBuilder.HasDefaultSchema("tmjira");

        // Stored as the enum's numeric value, so renumbering or reordering enum members changes
        // the meaning of rows already saved.
        modelBuilder.Entity<JiraConnectionEntity>()
            .Property(p => p.EncryptionType)
            .HasConversion<int>();
        modelBuilder.Entity<JiraDefectEntity>()
            .Property(p => p.SyncStatus)
            .HasConversion<int>();

        modelBuilder.Entity<JiraDefectRequirementEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql(FastNewIdSql);

        modelBuilder.Entity<JiraDefectEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql(FastNewIdSql);

        // JiraConnectionEntity is not given this default, so its Id is not generated by this
        // expression.
        modelBuilder.Entity<JiraRequirementEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql(FastNewIdSql);

        modelBuilder.Entity<JiraConnectionSecretEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql(FastNewIdSql);

        // The schema is passed explicitly here rather than relying on the default schema set
        // above.
        modelBuilder.ConfigureBackgroundTasks<JiraBackgroundTask>("BackgroundTasks", tableSchema: "tmjira");
    }
}
