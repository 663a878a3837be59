/*
 * Queue types the publisher can declare; each is lower-cased into the queue-type argument.
 */
namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public enum RabbitMQQueueType
{
    Classic,
    Quorum
}
