/*
 * Entity Framework context for the SAP connector. It exposes the Connections set and maps both
 * that set and the scheduler's background tasks into the tmsap schema, matching the tables the
 * migrations create.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.Domain;

namespace UiPath.TestManagementHub.Sap.Connector.Persistence;

public class SapConnectorDbContext : DbContextBase, IConnectorDbContext<SapConnectionEntity>
{
    public SapConnectorDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options)
        : base(contextPropertiesProvider, options)
    { }

    /// <inheritdoc/>
    public DbSet<SapConnectionEntity> Connections { get; set; }

    /// <summary>
    ///  Provides custom configuration for entities.
    /// </summary>
    /// <param name="modelBuilder"></param>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // Without this, Connections would map to the database's default schema instead of tmsap,
        // where the migration created the table.
        modelBuilder.HasDefaultSchema("tmsap");

        // The table name and schema here must match the values given to the background-task
        // migrations.
        modelBuilder.ConfigureBackgroundTasks<SapBackgroundTask>("BackgroundTasks", "tmsap");
    }
}
