/*
 * Priorities Low through Critical, numbered 0 to 3; publications default to Medium.
 */
namespace Notification.Common.Domain.Models;
public enum NotificationPriority
{
    Low,
    Medium,
    High,
    Critical
}
