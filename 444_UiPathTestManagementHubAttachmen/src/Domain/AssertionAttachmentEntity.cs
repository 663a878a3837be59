using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Attachment.Domain;

/// <summary>
/// Attachments entity that represent an attachment to execution details for an assertion.
/// </summary>
[Table("AssertionAttachments")]
public class AssertionAttachmentEntity : BaseGuidEntity, ICreationTracking, ITenantAware
{
    /// <summary>
    /// Gets or sets the Assertion Id.
    /// </summary>
    [Column("AssertionId")]
    public Guid AssertionId { get; set; }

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
    /// Gets or sets the tenant id.
    /// </summary>
    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
