using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;

namespace UiPath.TestManagementHub.Attachment.Extensions;

/// <summary>
/// Provides extensions methods for <see cref="CreateAttachment"/>.
/// </summary>
public static class CreateAttachmentExtensions
{
    /// <summary>
    /// Determines whether the source indicates a value taken via Task Capture.
    /// </summary>
    /// <param name="cmd">The <see cref="CreateAttachment"/> command.</param>
    public static bool IsTaskCapture(this CreateAttachment cmd)
        => cmd.AttachmentSource == AttachmentSource.TaskCapture;
    
    /// <summary>
    /// Determines whether the attachment was created from project import.
    /// </summary>
    /// <param name="cmd">The <see cref="CreateAttachment"/> command.</param>
    public static bool IsCreatedFromProjectImport(this CreateAttachment cmd)
        => cmd.CreatedFromProjectImport;
}
