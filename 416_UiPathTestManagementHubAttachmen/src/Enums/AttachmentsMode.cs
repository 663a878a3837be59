namespace UiPath.TestManagementHub.Attachment.Abstractions.Enums;

/// <summary>
/// The modes that an attachment upload gives in its <c>Mode</c>.
/// </summary>
public static class AttachmentsMode
{
    public const string Create = "create";
}
