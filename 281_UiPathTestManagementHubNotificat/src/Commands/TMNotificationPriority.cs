/*
 * Ranks notification urgency from Low to Critical, and Low is the default value.
 */
namespace UiPath.TestManagementHub.Notification.Abstractions.Commands;

public enum TMNotificationPriority
{
    Low,
    Medium,
    High,
    Critical,
}
