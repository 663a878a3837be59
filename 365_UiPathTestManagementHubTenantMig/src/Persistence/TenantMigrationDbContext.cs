/*
 * Entity Framework Core context for tenant migration data, built on the shared DbContextBase with
 * a context properties provider. It exposes the TenantMigrations rows and maps the background task
 * entity. Both are aligned with the tables that the FluentMigrator migrations create.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TenantMigration.Domain;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.TestManagementHub.TenantMigration.Persistence;

public class TenantMigrationDbContext:DbContextBase
{
    public TenantMigrationDbContext(
        IContextPropertiesProvider contextPropertiesProvider,
        DbContextOptions options)
        : base(contextPropertiesProvider, options)
    {
    }

    public DbSet<TenantMigrationEntity> TenantMigration { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // Places tables without an explicit schema under tenantmigrate, where the migrations
        // create TenantMigrations.
        modelBuilder.HasDefaultSchema("tenantmigrate");
        // Stores both enums as their integer values to match the Int32 Role and Status columns.
        modelBuilder.Entity<TenantMigrationEntity>()
            .Property(e => e.Role)
            .HasConversion<int>();
        modelBuilder.Entity<TenantMigrationEntity>()
            .Property(e => e.Status)
            .HasConversion<int>();

        // The table and schema names must match the ones given to the background task migrations.
        modelBuilder
            .ConfigureBackgroundTasks<TenantMigrationBackgroundTask>("BackgroundTasks", "tenantmigrate");
    }
}
