namespace UiPath.TestManagementHub.Attachment.Domain;

using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

/// <summary>
/// Attachments expiration info entity represents a record to show when a TM attachment need to be removed by a background job.
/// </summary>
[Table("AttachmentsExpirationInfo")]
public class AttachmentExpirationInfoEntity : BaseGuidEntity, ITenantAware, IProjectAware
{
    /// <summary>
    /// Gets or sets the attachment's id.
    /// </summary>
    [Column("AttachmentId")]
    public Guid AttachmentId { get; set; }

    /// <summary>
    /// Gets or sets the expiration timestamp.
    /// </summary>
    [Column("ExpirationTimestamp")]
    public DateTime ExpirationTimestamp { get; set; }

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
}
