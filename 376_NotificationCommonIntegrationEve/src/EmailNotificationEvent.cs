/*
 * Email notification event type; it adds no members to the NotificationEvent base.
 */
using Notification.Common.IntegrationEvents;

namespace Notification.Common.IntegrationEvents
{
    public class EmailNotificationEvent : NotificationEvent
    {

    }
}
