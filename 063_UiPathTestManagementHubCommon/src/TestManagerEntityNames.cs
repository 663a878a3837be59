/*
 * Entity name constants; only attachment expiration info is named here.
 */
namespace UiPath.TestManagementHub.Common;

public static class TestManagerEntityNames
{
    public const string AttachmentExpirationInfo = "AttachmentExpirationInfo";
}
