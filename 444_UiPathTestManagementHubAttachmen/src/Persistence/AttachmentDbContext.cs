using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Persistence.Migrations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.Attachment.Persistence;

/// <summary>
/// The attachment tables and the attachment background tasks, in the schema the migrations create.
/// </summary>
public class AttachmentDbContext : DbContextBase
{
    public AttachmentDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options)
        : base(contextPropertiesProvider, options)
    {
    }

    public DbSet<AttachmentEntity> Attachments { get; set; } = null!;

    public DbSet<AssertionAttachmentEntity> AssertionAttachments { get; set; } = null!;

    public DbSet<AttachmentTagEntity> AttachmentTags { get; set; } = null!;

    public DbSet<AttachmentExpirationInfoEntity> AttachmentsExpirationInfo { get; set; } = null!;

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        modelBuilder.HasDefaultSchema(MigrationConfig.Schema);

        modelBuilder.ConfigureBackgroundTasks<AttachmentBackgroundTask>(MigrationConfig.TableBackgroundTasks, MigrationConfig.Schema);
    }
}
