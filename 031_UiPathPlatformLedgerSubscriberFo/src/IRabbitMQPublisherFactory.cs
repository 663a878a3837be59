/*
 * Hands out a publisher for a name; the shown implementation caches one per name.
 */
namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public interface IRabbitMQPublisherFactory
{
    IRabbitMQPublisher Create(string publisherName);
}
