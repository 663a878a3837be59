/*
 * Command passed to IAttachmentService.CopyAsync, which returns the result as an AttachmentDto. It
 * carries the tenant and project ids, an optional user id, the stored file's Location, size, name
 * and extension, and tags. It also carries separate Source and Target object types beside a
 * TargetObjectId, next to the plain ObjectType, ObjectId and AttachmentSource pair.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands;

public class CopyAttachment : CommandBase
{
    public ObjectType ObjectType { get; set; }

    public Guid ObjectId { get; set; }

    public Guid TenantId { get; set; }

    public Guid ProjectId { get; set; }
    /// <summary>
    /// Nullable, so a copy may carry no user.
    /// </summary>
    public Guid? UserId { get; set; }

    public AttachmentSource AttachmentSource { get; set; }

    public string Location { get; set; }
    public long FileSize { get; set; }
    public string FileName { get; set; }

    public IEnumerable<string> Tags { get; set; }

    /// <summary>
    /// Where the copy is read from and written to, as the attachment service's copy reads them.
    /// </summary>
    public AttachmentSource SourceAttachmentSource { get; set; }
    public ObjectType SourceObjectType { get; set; }
    public ObjectType TargetObjectType { get; set; }
    public Guid TargetObjectId { get; set; }
    public string FileExtension { get; set; }
    /// <summary>
    /// Nullable, so a copy may carry no last-change time; CreateAttachment has a field of the same
    /// name and type.
    /// </summary>
    public DateTime? LastUpdateTimestamp { get; set; }
}
