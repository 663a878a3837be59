/*
 * Maps LLM activity records and background tasks for Entity Framework Core in the tmai schema that
 * the migrations create, using the same BackgroundTasks table name those migrations use.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.AISolutions.Domain;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.AISolutions.Persistence;

public class AISolutionsDbContext : DbContextBase
{
    public AISolutionsDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
    {
    }
    public DbSet<LlmActivityEntity> LlmActivities { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // Entities without an explicit schema map to tmai.
        modelBuilder.HasDefaultSchema("tmai");

        // Enum properties are stored as integers, so renumbering the ObjectType or ActivityStatus
        // enum members would change how existing rows are read.
        modelBuilder.Entity<LlmActivityEntity>()
            .Property(e => e.ObjectType)
            .HasConversion<int>();

        modelBuilder.Entity<LlmActivityEntity>()
            .Property(e => e.ActivityStatus)
            .HasConversion<int>();

        modelBuilder.ConfigureBackgroundTasks<AISolutionsBackgroundTask>("BackgroundTasks", "tmai");
    }
}
