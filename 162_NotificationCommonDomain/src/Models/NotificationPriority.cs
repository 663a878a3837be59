/*
 * Four priority levels, ordered from Low = 0 to Critical = 3.
 */
namespace Notification.Common.Domain.Models
{
    public enum NotificationPriority
    {
        Low,
        Medium,
        High,
        Critical
    }
}
