/*
 * Entity Framework context for the project migration tables, exposing sets for attachments, jobs,
 * step logs and object logs. Its constructor passes a context properties provider to the shared
 * DbContextBase. The model setup registers value converters on three job columns, then hands off
 * to the base configuration.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.ProjectMigration.Domain;

#nullable disable

namespace UiPath.TestManagementHub.ProjectMigration.Persistence;

public class ProjectMigrationDbContext : DbContextBase
{
    public ProjectMigrationDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options)
        : base(contextPropertiesProvider, options)
    {
    }

    public DbSet<ProjectMigrationAttachmentEntity> ProjectMigrationAttachments { get; set; }

    public DbSet<ProjectMigrationJobEntity> ProjectMigrationJobs { get; set; }

    public DbSet<ProjectMigrationStepLogEntity> ProjectMigrationStepLogs { get; set; }
    
    public DbSet<ObjectMigrationLogEntity> ObjectMigrationLogs { get; set; }

    /// <summary>
    /// The job's project details, object counts and options are kept as json in their columns.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        var job = modelBuilder.Entity<ProjectMigrationJobEntity>();
        // Both DTO columns round-trip through Newtonsoft with default settings. The stored JSON
        // must therefore keep matching the ObjectCountsDto and ProjectDto shapes, or reading a row
        // will fail to map.
        job.Property(j => j.ObjectCountDetails).HasConversion(v => JsonConvert.SerializeObject(v), v => JsonConvert.DeserializeObject<Abstractions.DTOs.ObjectCountsDto>(v));
        job.Property(j => j.ProjectDetails).HasConversion(v => JsonConvert.SerializeObject(v), v => JsonConvert.DeserializeObject<Abstractions.DTOs.ProjectDto>(v));
        // Formatting.None writes compact JSON with no indentation, which keeps the text shorter
        // against the 1024-character Options column. Reading it back parses the stored text into a
        // JObject.
        job.Property(j => j.Options).HasConversion(v => v.ToString(Formatting.None), v => JObject.Parse(v));
        base.OnModelCreating(modelBuilder);
    }
}
