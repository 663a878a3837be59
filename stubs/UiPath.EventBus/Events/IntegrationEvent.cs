// Stand-in for the event-bus library's base message: written from its callers, which build
// events with or without a publisher name for the receiving services.
namespace UiPath.EventBus.Events
{
    public class IntegrationEvent
    {
        public IntegrationEvent()
        {
        }

        public IntegrationEvent(string publisherName)
        {
            PublisherName = publisherName;
        }

        public string PublisherName { get; }
    }
}
