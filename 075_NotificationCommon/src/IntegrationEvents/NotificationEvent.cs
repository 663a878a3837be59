/*
 * Shared base for notification events, whose constructor always passes one fixed string to
 * IntegrationEvent.
 */
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents;

public class NotificationEvent : IntegrationEvent
{
    public NotificationEvent()
        : base("PublisherName")
    {
    }
}
