using System;
using System.Collections.Generic;
using System.IO;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands;

/// <summary>
/// Command to create an attachment from an uploaded stream for an object of the given type.
/// </summary>
public class CreateAttachment : CommandBase
{
    public ObjectType ObjectType { get; set; }

    public Guid ObjectId { get; set; }

    public Guid? UserId { get; set; }

    public Stream Stream { get; set; }

    public AttachmentSource AttachmentSource { get; set; }

    public long FileSize { get; set; }
    public string FileName { get; set; }
    public string FileExtension { get; set; }

    /// <summary>
    /// Mode in which the attachment is provided
    /// </summary>
    public string Mode { get; set; }

    /// <summary>
    /// Decides if the attachment is hidden or not
    /// </summary>
    public bool IsHidden { get; set; }

    /// <summary>
    /// Tags for a given attachment
    /// </summary>
    public IEnumerable<string> Tags { get; set; }

    /// <summary>
    /// Null means the attachment is created with no expiration.
    /// </summary>
    public DateTime? ExpirationTimestamp { get; set; }

    /// <summary>
    /// Defaults to false, so only callers that set it mark the attachment as created by a project
    /// import.
    /// </summary>
    public bool CreatedFromProjectImport { get; set; } = false;

    /// <summary>
    /// When the copied attachment was last changed, given by a copy.
    /// </summary>
    public DateTime? LastUpdateTimestamp { get; set; }
}
