namespace UiPath.TestManagementHub.Attachment.Abstractions.Enums;

/// <summary>
/// This is used to signal the source of the attachment
/// </summary>
public enum AttachmentSource
{
    /// <summary>
    /// Values start at 1, so 0 is not a defined source; the rest follow as 2, 3 and 4.
    /// </summary>
    TaskCapture = 1,
    // attachments that the hub itself adds, such as a project import's logs and summary
    TestManagementHub = 100,
    UserBased,
    Studio,
    Orchestrator,
    LocalStorageProvider,
    Json,
    FileStore,
    ServiceProject,
    Generated,
    SAP
}
