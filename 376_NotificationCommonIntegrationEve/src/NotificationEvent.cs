/*
 * Base type for notification events on the event bus; its parameterless constructor always passes
 * one fixed string to IntegrationEvent.
 */
using Notification.Common.Domain;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    public class NotificationEvent : IntegrationEvent
    {
        public NotificationEvent() : base("PublisherName")
        {
        }

    }
}
