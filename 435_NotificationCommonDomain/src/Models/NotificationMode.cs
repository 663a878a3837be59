/*
 * Delivery channels as integers: InApp is 0, Email is 1 and Slack is 2.
 */
namespace Notification.Common.Domain.Models;

public enum NotificationMode
{
    InApp = 0,
    Email = 1,
    Slack = 2
}
