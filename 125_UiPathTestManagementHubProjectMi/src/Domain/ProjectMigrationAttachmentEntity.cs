/*
 * Maps a row of ProjectMigrationAttachments that describes a stored migration file. It records the
 * file's kind, name and size, which storage provider holds it and where (folder and location), and
 * an optional expiry. Each attachment belongs to one migration job through ProjectMigrationJobId
 * and also keeps project and tenant ids on the row.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Domain;

[Table("ProjectMigrationAttachments")]
public class ProjectMigrationAttachmentEntity : BaseGuidEntity, ITenantAware, ICreationTracking
{
    [Column("Type")]
    public MigrationAttachmentType Type { get; set; }

    [Column("FileName")]
    public string FileName { get; set; } = string.Empty;

    [Column("StorageClientProviderType")]
    public StorageClientProviderType StorageClientProviderType {  get; set; }

    [Column("FileSize")]
    public long FileSize { get; set; } = 0;

    [Column("Folder")]
    public string Folder { get; set; } = string.Empty;

    [Column("Location")]
    public string Location { get; set; } = string.Empty;

    [Column("ProjectMigrationJobId")]
    public Guid ProjectMigrationJobId { get; set; }

    /// <summary>
    /// Nullable, so an attachment may have no expiry time at all.
    /// </summary>
    [Column("ExpiryTime")]
    public DateTime? ExpiryTime { get; set; }

    [Column("Created")]
    public DateTime Created { get; set; }

    /// <summary>
    /// Nullable, so a record can exist without a creating user.
    /// </summary>
    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }

    [Column("ProjectId")]
    public Guid ProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [ForeignKey("ProjectMigrationJobId")]
    public virtual ProjectMigrationJobEntity ProjectMigrationJob { get; set; }
}
