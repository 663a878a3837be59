using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.ProjectMigration.Domain;

#nullable disable

namespace UiPath.TestManagementHub.ProjectMigration.Persistence;

/// <summary>
/// EF Core context for the migration schema; each DbSet maps one entity type, so a table added by a
/// migration needs a matching set here to be queried.
/// </summary>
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
}
