/*
 * Email notification event adding nothing to NotificationEvent, so it inherits that type's
 * constant base-constructor argument.
 */
using Notification.Common.IntegrationEvents;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents;

public class EmailNotificationEvent : NotificationEvent
{
    public EmailNotificationEvent()
    {
    }
}
