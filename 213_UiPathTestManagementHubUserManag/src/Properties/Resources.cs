using System.Resources;

namespace UiPath.TestManagementHub.UserManagement;

/// <summary>
/// The email texts of the user events (Markdown, with format placeholders), from Properties/Resources.resx.
/// </summary>
internal static class Resources
{
    private static readonly ResourceManager ResourceManager =
        new("UiPath.TestManagementHub.UserManagement.Properties.Resources", typeof(Resources).Assembly);

    internal static string Notification_Email_Subject_YourAuthorizationRequestHasBeenApproved => ResourceManager.GetString(nameof(Notification_Email_Subject_YourAuthorizationRequestHasBeenApproved));

    internal static string Notification_Email_Body_YourAuthorizationRequestHasBeenApproved => ResourceManager.GetString(nameof(Notification_Email_Body_YourAuthorizationRequestHasBeenApproved));

    internal static string Notification_Email_Subject_TestManagerAuthorizationRequest => ResourceManager.GetString(nameof(Notification_Email_Subject_TestManagerAuthorizationRequest));

    internal static string Notification_Email_Body_UserRequestedAuthorizationForInstance => ResourceManager.GetString(nameof(Notification_Email_Body_UserRequestedAuthorizationForInstance));
}
