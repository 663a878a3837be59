/*
 * Contract for a publisher that is started once, sends batches of ledger messages under a
 * partition key, and is then stopped and disposed.
 */
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public interface IRabbitMQPublisher : IDisposable
{
    /// <summary>
    /// Returns the ids of the ledger messages that were sent; the shown implementation returns an
    /// empty list when the whole batch fails.
    /// </summary>
    List<long> SendMessages(
        IEnumerable<LedgerMessage> ledgerMessages,
        string partitionKey,
        CancellationToken cancellationToken = default);
    void Start(CancellationToken cancellationToken);
    void Stop(CancellationToken cancellationToken);
}
