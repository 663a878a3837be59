/*
 * Publication event that passes the same fixed string to IntegrationEvent, independently of
 * NotificationEvent.
 */
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents;

public class PublicationEvent : IntegrationEvent
{
    public PublicationEvent()
        : base("PublisherName")
    {
    }
}
