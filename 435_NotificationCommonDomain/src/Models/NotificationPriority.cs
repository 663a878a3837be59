/*
 * Priority levels ordered from Low (0) to Critical (3). Publication requests default to Medium.
 */
namespace Notification.Common.Domain.Models;

public enum NotificationPriority
{
    Low = 0,
    Medium = 1,
    High = 2,
    Critical = 3
}
