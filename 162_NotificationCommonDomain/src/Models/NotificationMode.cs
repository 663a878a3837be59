/*
 * Two delivery modes, InApp = 0 and Email = 1.
 */
namespace Notification.Common.Domain.Models
{
    public enum NotificationMode
    {
        InApp,
        Email
    }
}
