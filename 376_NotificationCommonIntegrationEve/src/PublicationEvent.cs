/*
 * Publication event deriving directly from IntegrationEvent rather than NotificationEvent; it
 * passes that same fixed string to the base constructor.
 */
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    public class PublicationEvent : IntegrationEvent
    {
        public PublicationEvent() : base("PublisherName")
        {
        }

    }
}
