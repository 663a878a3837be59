/*
 * Delivery modes InApp (0) and Email (1), separate from the ValueObjects class.
 */
namespace Notification.Common.Domain.Models;
public enum NotificationMode
{
    InApp,
    Email,
}
