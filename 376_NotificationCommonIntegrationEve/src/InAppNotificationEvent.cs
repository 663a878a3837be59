/*
 * In-app notification event type; it inherits everything from NotificationEvent unchanged.
 */
using Notification.Common.IntegrationEvents;

namespace Notification.Common.IntegrationEvents
{
    public class InAppNotificationEvent : NotificationEvent
    {

    }
}
