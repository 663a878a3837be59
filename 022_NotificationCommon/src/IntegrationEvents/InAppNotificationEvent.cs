/*
 * Notification event that adds no members, so only its type differs.
 */
namespace Notification.Common.IntegrationEvents
{
    public class InAppNotificationEvent : NotificationEvent
    {
    }
}
