namespace UiPath.TestManagementHub.Attachment.Domain;

using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

/// <summary>
/// Attachment tag entity.
/// </summary>
[Table("AttachmentTags")]
public class AttachmentTagEntity : BaseGuidEntity, ITenantAware
{
    /// <summary>
    /// Gets or sets the attachment's id.
    /// </summary>
    [Column("AttachmentId")]
    public Guid AttachmentId { get; set; }

    /// <summary>
    /// Gets or sets the tag.
    /// </summary>
    [Column("Tag")]
    public string Tag { get; set; }

    /// <summary>
    /// Gets or sets the tenant id.
    /// </summary>
    [Column("TenantId")]
    public Guid TenantId { get; set; }

    /// <summary>
    /// Gets or sets the attachment.
    /// </summary>
    public virtual AttachmentEntity Attachment { get; set; }
}
