using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Attachment.Domain;

/// <summary>
/// Attachments entity that represent an attachment to any object type.
/// </summary>
[Table("Attachments")]
public class AttachmentEntity : BaseGuidEntity, ICreationTracking, ITenantAware, IProjectAware
{
    /// <summary>
    /// Gets or sets the relative object's id.
    /// </summary>
    [Column("ObjectId")]
    public Guid ObjectId { get; set; }

    /// <summary>
    /// Gets or sets the attachment's location.
    /// </summary>
    [Column("Location")]
    public string? Location { get; set; }

    /// <summary>
    /// Gets or sets the file name.
    /// </summary>
    [Column("FileName")]
    public string? FileName { get; set; }

    /// <summary>
    /// Gets or sets the file size.
    /// </summary>
    [Column("FileSize")]
    public long FileSize { get; set; }

    /// <summary>
    /// Gets or sets the file extension.
    /// </summary>
    [Column("FileExtension")]
    public string? FileExtension { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="ObjectType"/>.
    /// </summary>
    [Column("ObjectType")]
    public ObjectType ObjectType { get; set; }

    /// <summary>
    /// Gets or sets the attachment source.
    /// </summary>
    [Column("Source")]
    public AttachmentSource Source { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this attachment is active.
    /// </summary>
    [Column("IsActive")]
    public bool IsActive { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this attachment is hidden/deleted.
    /// </summary>
    [Column("IsHidden")]
    public bool IsHidden { get; set; }

    /// <summary>
    /// Gets or sets the creation date.
    /// </summary>
    [Column("Created")]
    public DateTime Created { get; set; }

    /// <summary>
    /// Gets or sets the creator.
    /// </summary>
    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }

    /// <summary>
    /// Gets or sets the correlation id.
    /// </summary>
    [Column("CorrelationId")]
    public Guid CorrelationId { get; set; }

    /// <summary>
    /// Gets or sets the storage client provider type.
    /// </summary>
    [Column("StorageClientProviderType")]
    public StorageClientProviderType StorageClientProviderType { get; set; }

    /// <summary>
    /// Gets or sets the project id.
    /// </summary>
    [Column("ProjectId")]
    public Guid ProjectId { get; set; }

    /// <summary>
    /// Gets or sets the tenant id.
    /// </summary>
    [Column("TenantId")]
    public Guid TenantId { get; set; }

    /// <summary>
    /// Gets or sets the attachment tags.
    /// </summary>
    public virtual ICollection<AttachmentTagEntity> AttachmentTags { get; set; }
}
