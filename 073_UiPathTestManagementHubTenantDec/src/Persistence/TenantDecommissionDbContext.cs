/*
 * Entity Framework context for tenant decommission data. It maps job and log entities, plus the
 * scheduler's background tasks, into the tenantdecom schema. OnModelCreating layers its settings
 * over the base context's model: the default schema, server-side Id defaults, an enum converter,
 * and a background-task table that matches the migrations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;
using UiPath.TestManagementHub.TenantDecommission.Domain;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.TestManagementHub.TenantDecommission.Persistence;

public class TenantDecommissionDbContext : DbContextBase
{
    /// <summary>
    /// null! silences nullable warnings, since DbContext assigns DbSet properties itself at
    /// construction.
    /// </summary>
    public DbSet<TenantDecommissionJobEntity> TenantDecommissionJobs { get; set; } = null!;
    public DbSet<TenantDecommissionLogEntity> TenantDecommissionLog { get; set; } = null!;

    public TenantDecommissionDbContext(IContextPropertiesProvider contextPropertiesProvider,
        DbContextOptions options)
        : base(contextPropertiesProvider, options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);


        // Entities given no explicit schema map to tenantdecom, the schema the migrations create.
        modelBuilder.HasDefaultSchema("tenantdecom");

        // Because Id has a SQL default, EF treats it as generated on insert and lets the database
        // supply it when the Id is left unset.
        modelBuilder.Entity<TenantDecommissionJobEntity>().Property(p => p.Id).HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<TenantDecommissionLogEntity>().Property(p => p.Id).HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TenantDecommissionJobEntity>().Property(p => p.Status).HasConversion(new EnumToNumberConverter<TenantDecommissionJobStatus, int>());

        // The table name and schema match the BackgroundTasks migrations, so the model maps onto
        // that table.
        modelBuilder.ConfigureBackgroundTasks<TenantDecommissionBackgroundTask>("BackgroundTasks", "tenantdecom");
    }
}
